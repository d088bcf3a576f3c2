/*
 * Turns this rigidbody about thisAxis by ratio times the other transform's unwrapped angle. It
 * uses MoveRotation in FixedUpdate and keeps the pose it had at Start.
 */
using UnityEngine;

public class RigidbodySync : MonoBehaviour
{
    public Vector3 thisAxis = Vector3.up;
    public Vector3 otherAxis = Vector3.up;
    public Transform other; 
    public float ratio = 1f;
    
    private int windings;
    private float offset;
    private float previousRotation;

    private Quaternion baseRotation;
    private float baseRotationValue;

    private new Rigidbody rigidbody;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        baseRotationValue = PhysicsMath.GetRotationAround(rigidbody.rotation, thisAxis);

        // Chosen so the first target equals the current angle: base 30°, other 10° and ratio 2
        // give offset 10 and target 2·10 + 10 = 30.
        offset = baseRotationValue - previousRotation * ratio; 

        baseRotation = rigidbody.rotation;
    }

    void FixedUpdate()
    {
        float angle = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        if(angle - previousRotation > 180f)
            windings -= 1;
        else if(angle - previousRotation < -180f)
            windings += 1;

        previousRotation = angle;

        float targetAngle = (angle + 360f * windings) * ratio + offset;

        // Rotating by the difference from baseRotation keeps the start pose on the other axes.
        rigidbody.MoveRotation(baseRotation * Quaternion.AngleAxis(targetAngle - baseRotationValue, thisAxis));
    }
}
