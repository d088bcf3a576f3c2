/*
 * Moves a rack along local y in step with a gear's rotation about otherAxis, counting whole turns
 * so the rack keeps moving past 360°.
 */
using UnityEngine;

public class RackGearSync : MonoBehaviour
{
    public Vector3 otherAxis = Vector3.up;
    public float otherRadius = 1f;
    public Transform other;
    
    private int windings;
    private float offset;
    private float previousRotation;
    private Renderer renderer;

    void Start()
    {
        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        offset = -previousRotation; 
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        float angle = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        // A jump of more than 180° between frames is read as a wrap; 350° to 10° counts as one
        // more winding.
        if(angle - previousRotation > 180f)
            windings -= 1;
        else if(angle - previousRotation < -180f)
            windings += 1;

        previousRotation = angle;

        // 60° of gear turn moves the rack otherRadius units, so one full turn with radius 1 lowers
        // it by 6.
        float v = -(angle + 360f * windings + offset) / 60f * otherRadius;

        transform.localPosition = new Vector3(transform.localPosition.x, v, transform.localPosition.z);
    }
}
