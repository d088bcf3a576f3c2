/*
 * Moves a platform along its parent's Y axis between 0 and 16 at speed units per second, clamping
 * at each end and reversing direction there.
 */
using UnityEngine;

public class SlidingPlatform : MonoBehaviour
{
    public float speed = 4.0f;

    private float y;
    private float dir = 1.0f;

    void FixedUpdate()
    {
        GetComponent<Rigidbody>().MovePosition(transform.parent.TransformPoint(new Vector3(0, y, 0)));

        y += Time.deltaTime * speed * dir;
        if (y > 16.0f)
        {
            y = 16.0f;
            dir = -1.0f;
        }
        else if (y < 0.0f)
        {
            y = 0.0f;
            dir = 1.0f;
        }
    }
}
