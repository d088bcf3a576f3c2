/*
 * Slides a screw along local z by one unit per 50° of the other transform's z rotation, unwrapping
 * whole turns, starting at z = 2.2 + extraOffset / 50.
 */
using UnityEngine;

public class ScrewSync : MonoBehaviour
{
    public float extraOffset;
    public Transform other;
    
    private int windings;
    private float offset;
    private float previousRotation;
    private Renderer renderer;

    void Start()
    {
        previousRotation = other.localRotation.eulerAngles.z;
        offset = extraOffset - previousRotation; 
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        float angle = other.localRotation.eulerAngles.z;
        // A jump of more than 180° between frames counts as a wrap through 0°.
        if(angle - previousRotation > 180f)
            windings -= 1;
        else if(angle - previousRotation < -180f)
            windings += 1;

        previousRotation = angle;

        // One full turn adds 7.2 units.
        float value = (angle + 360f * windings + offset) / 50f;

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 2.2f + value);
    }
}
