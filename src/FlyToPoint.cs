/*
 * Moves the object at 20 units per second until its first child reaches targetPosition.
 */
using UnityEngine;

public class FlyToPoint : MonoBehaviour
{
    public Vector3 targetPosition;

    // Update is called once per frame
    void Update()
    {
        Vector3 dir = targetPosition - transform.GetChild(0).position;
        // The final step, which is shorter than one frame's move, closes the exact gap.
        if( dir.magnitude < Time.deltaTime * 20 )
        {
        transform.Translate(dir, Space.World);
            return;
        }
        transform.Translate(dir.normalized * Time.deltaTime * 20, Space.World);
    }
}
