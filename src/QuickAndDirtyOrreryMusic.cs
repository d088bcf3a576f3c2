/*
 * Switches level music by main camera position: everything fades out within 100 units of the
 * origin, source 1 plays near the origin or near three outer points, and source 0 plays everywhere
 * else.
 */
using UnityEngine;

public class QuickAndDirtyOrreryMusic : MonoBehaviour
{
    void Update()
    {
        VerticalMixingLoopPoints loopPoints = GetComponent<VerticalMixingLoopPoints>();
        Vector3 camPos = Camera.main.transform.position;
        if (Vector3.Distance(camPos, new Vector3(0, 0, 0)) < 100)
        {
            loopPoints.GlobalFadeOut();
        } else
        {
            loopPoints.GlobalFadeIn();
        }
        // The three outer points each lie about 750 units from the origin, 120 degrees apart.
        if (Vector3.Distance(camPos, new Vector3(0, 0, 0)) < 250
            || Vector3.Distance(camPos, new Vector3(750, 0, 0)) < 130
            || Vector3.Distance(camPos, new Vector3(-375, 0, 650)) < 130
            || Vector3.Distance(camPos, new Vector3(-375, 0, -650)) < 130)
        {
            loopPoints.SetSource(1);
        } else
        {
            loopPoints.SetSource(0);
        }
    }
}
