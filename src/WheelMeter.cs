/*
 * Lights a row of segments with litMaterial, either one by one with shrinking delays or all at
 * once.
 */
using UnityEngine;
using UnityEngine.Events;

public class WheelMeter : MonoBehaviour
{
    public Material litMaterial;
    public Renderer[] segments;
    private int segmentsLit;

    public UnityEvent callback;

    public void LightSegment()
    {
        segments[segmentsLit].material = litMaterial;
        segmentsLit++;
        if (segmentsLit < segments.Length)
        {
            // Each next segment waits 1/segmentsLit seconds: 1 s after the first, 0.5 s after the
            // second, and about 0.33 s after the third.
            Invoke("LightSegment", 1f / segmentsLit);
        }
    }

    public void LightAllSegments()
    {
        segmentsLit = 0;

        for (int i = 0; i < segments.Length; i++)
        {
            segments[segmentsLit].material = litMaterial;
            segmentsLit++;
        }
    }
}
