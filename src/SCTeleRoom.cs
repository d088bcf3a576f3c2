/*
 * Wraps the marble vertically inside a repeating room. Once the marble has entered within 6 units
 * of this object's height, drifting beyond ±6 moves it 12 units back, so a dy of −6.5 becomes 5.5.
 */
using UnityEngine;

public class SCTeleRoom : MonoBehaviour
{
    private bool shouldWork;
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<MarbleControl>() == null) return;
        float dy = other.transform.position.y - transform.position.y;
        // Entering outside that band turns wrapping off until the next entry.
        shouldWork = Mathf.Abs(dy) <= 6;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!shouldWork) return;
        
        if (other.GetComponent<MarbleControl>() == null) return;
        float dy = other.transform.position.y - transform.position.y;
        
        if (dy < -6)
        {
            other.transform.position += Vector3.up * 12;
        }

        if (dy > 6)
        {
            other.transform.position -= Vector3.up * 12;
        }
    }

    private void AdjustZ(Collider other)
    {
        float dz = other.transform.position.z - transform.position.z;
        
        if (dz < -10)
        {
            other.transform.position += Vector3.forward * 41.56922f;
            return;
        }
        if (dz > 10)
        {
            other.transform.position -= Vector3.forward * 41.56922f;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Exit reuses the stay check, so a marble leaving past the band is still wrapped.
        OnTriggerStay(other);
    }
}
