/*
 * Passes any MarbleControl that collides with this mesh to the linked projector's StartProjecting.
 */
using UnityEngine;

public class ProjectorMesh : MonoBehaviour
{
    public PuzzleProjector projector;
    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.GetComponent<MarbleControl>() != null) {
            projector.StartProjecting(collision.collider.GetComponent<MarbleControl>());
        }
    }
}
