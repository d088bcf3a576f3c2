/*
 * Starts the linked projector whenever a collider carrying a MarbleControl hits this mesh.
 */
using UnityEngine;

public class ProjectorMeshL : MonoBehaviour
{
    public LibraryBrowse projector;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            projector.StartProjecting(collision.collider.GetComponent<MarbleControl>());
        }
    }
}
