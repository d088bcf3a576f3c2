/*
 * Pulls a rigidbody toward a target pose with force and torque proportional to the remaining
 * offset. If a ScoutMarker path is set, Update moves the target position along the chain of
 * markers over time and keeps beams and propellor in step with the body. FixedUpdate then applies
 * the pull.
 */
using UnityEngine;

public class Me : MonoBehaviour
{
    private float force = 500f;

    private float torque = 25f;

    private Vector3 destPosition;

    private Quaternion destRotation;

    private Rigidbody rb;

    public Transform beams;

    public Transform propellor;

    public ScoutMarker path;

    private float pathT;

    private ScoutMarker marker0;

    private ScoutMarker marker1;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        destPosition = rb.position;
        destRotation = rb.rotation;

        if (path != null)
        {
            marker0 = path;
            marker1 = path.successor;
            pathT = 0;
        }
    }

    void FixedUpdate()
    {
        // There is no damping term, only a pull proportional to distance: 2 units of offset gives
        // a force of 1000.
        Vector3 deltaPosition = destPosition - rb.position;

        // deltaQuat is the rotation from the current pose to the target. ToAngleAxis returns
        // degrees, so the torque scales with the angle in degrees.
        Quaternion deltaQuat = destRotation * Quaternion.Inverse(rb.rotation);
        Vector3 axis;
        float angle;
        deltaQuat.ToAngleAxis(out angle, out axis);
        Vector3 deltaAngle = axis * angle;

        rb.AddForce(force * deltaPosition);
        rb.AddTorque(torque * deltaAngle);
    }

    void Update()
    {
        beams.position = transform.position;
        beams.rotation = transform.rotation;
        propellor.localRotation = Quaternion.Euler(0, 0, Time.time * 1000);

        if (path != null)
        {
            pathT += Time.deltaTime;
            // The loop skips several segments if a frame is long. It needs each marker reached to
            // have a positive secondsToNext and a successor.
            while (pathT > marker0.secondsToNext)
            {
                pathT -= marker0.secondsToNext;
                marker0 = marker1;
                marker1 = marker0.successor;
            }
            destPosition = Vector3.Lerp(marker0.transform.position, marker1.transform.position, pathT / marker0.secondsToNext);
        }
    }
}
