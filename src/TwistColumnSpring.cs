/*
 * Counts the column's turns about y and pushes it back with 1000 torque per turn outside the range
 * 0 to 17; at 17.5 turns the torque is −500.
 */
using UnityEngine;

public class TwistColumnSpring : MonoBehaviour 
{
    private new Rigidbody rigidbody;
    private float angleY;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate ()
    {
        angleY += rigidbody.angularVelocity.y * Time.deltaTime / (2f * Mathf.PI);

        if(angleY > 17f)
            rigidbody.AddTorque(new Vector3(0f, (17f - angleY) * 20f * 50f, 0f));

        if(angleY < 0f)
            rigidbody.AddTorque(new Vector3(0f, -angleY * 20f * 50f, 0f));
    }
}
