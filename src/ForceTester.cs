/*
 * Drives the number of lit circles on a BigPortalManager from how far this body is pushed back
 * along local z. OnCollisionStay keeps a short contact window open. Each physics step turns the
 * current depth into a target level, eases forceValue toward it and sends 0 to 12 circles to
 * SetCircles.
 */
using UnityEngine;

public class ForceTester : MonoBehaviour
{
    public BigPortalManager bpm;

    float forceValue;
    float colTimer;

    private void FixedUpdate()
    {
        colTimer -= Time.deltaTime;
        float forcePercent;
        // With no contact for 0.1 s, the body eases back to its local origin and the force reads
        // as zero.
        if(colTimer < 0f)
        {
            forcePercent = 0f;
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime);
        }
        else
        {
            // For example, z = -0.001 gives 1.3, which falls in the top band.
            forcePercent = -transform.localPosition.z * 1300f;
        }

        // The bands set targets of 0 (below 0.4), 0.5 (below 1) and 1.2 (1 and above). Each target
        // is reached at a slower rate than the one before.
        if(forcePercent < 0.4f)
        {
            forceValue = Mathf.Lerp(forceValue, 0f, Time.deltaTime);
        }
        else if(forcePercent < 1f)
        {
            forceValue = Mathf.Lerp(forceValue, 0.5f, Time.deltaTime * 0.5f);
        }
        else
        {
            forceValue = Mathf.Lerp(forceValue, 1.2f, Time.deltaTime * 0.3f);
        }

        // Because of the clamp, the 1.2 target can never light more than 12 circles. For example,
        // 0.5 gives 6.
        int circlesToEnable = Mathf.FloorToInt(Mathf.Clamp01(forceValue) * 12f);

        bpm.SetCircles(circlesToEnable, true);
    }

    private void OnCollisionStay(Collision collision)
    {
        colTimer = 0.1f;
    }
}
