/*
 * While any collider carrying a MarbleControl stays in this trigger, calls MoveBack on that
 * marble's camera every physics step.
 */
using UnityEngine;

public class CameraBackTrigger : MonoBehaviour
{
    private void OnTriggerStay(Collider other)
    {
        MarbleControl m = other.GetComponent<MarbleControl>();
        if (m != null)
        {
            m.camera.MoveBack();
        }
    }
}
