/*
 * Turns the rigidbody by speed degrees per second about axis, taken in world space, using
 * MoveRotation each physics step.
 */
using UnityEngine;

public class RotatePlatform : MonoBehaviour
{
    public Vector3 axis;
    public float speed;

    private Rigidbody rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        rigidbody.MoveRotation(Quaternion.AngleAxis(speed * Time.deltaTime, axis) * rigidbody.rotation);
    }
}
