/*
 * Works as a one-shot button. The first collision from an object whose collider carries a
 * MarbleControl fires the callback, plays any AudioSource on this object and swaps in the "on"
 * material.
 */
using UnityEngine;
using UnityEngine.Events;

public class FirstTimeMountainButton : MonoBehaviour
{
    public UnityEvent callback;

    public Material onMaterial;
    /// <summary>
    /// Once set, this flag stays true for the life of the component, so later marble hits do
    /// nothing.
    /// </summary>
    bool hit;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            if(hit)
            {
                return;
            }

            hit = true;
            callback.Invoke();
            if(GetComponent<AudioSource>() != null)
            {
                GetComponent<AudioSource>().Play();
            }

            GetComponent<Renderer>().material = onMaterial;
        }
    }
}
