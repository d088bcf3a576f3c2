/*
 * Passes any MarbleControl that collides with this mesh to the linked resizer's StartResizing.
 */
using UnityEngine;

public class ResizerMesh : MonoBehaviour
{

    public Resizer resizer;
    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.GetComponent<MarbleControl>() != null) {
            resizer.StartResizing(collision.collider.GetComponent<MarbleControl>());
        }
    }
}
