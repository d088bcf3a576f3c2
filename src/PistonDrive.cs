/*
 * Slides this object along local z so it stays 4 units from rodStart in the parent's space.
 */
using UnityEngine;

public class PistonDrive : MonoBehaviour
{
    public Transform rodStart;

    void Update ()
    {
        Vector3 localLeverTip = transform.parent.InverseTransformPoint(rodStart.position);
        float localLeverDX = localLeverTip.x;
        // Solves dx² + dz² = 16 for dz, which needs |dx| ≤ 4 or Mathf.Sqrt returns NaN.
        float localZ = Mathf.Sqrt(16f - localLeverDX * localLeverDX);

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, localLeverTip.z - localZ);
    }
}
