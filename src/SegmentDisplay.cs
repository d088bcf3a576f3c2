/*
 * Shows a value from 0 to 5 on five segments by swapping each segment's material. Stepping up or
 * down wraps around, and GetD and SetD let other code read or set the value.
 */
using UnityEngine;

public class SegmentDisplay : MonoBehaviour {

    public Material offMaterial;
    public Material onMaterial;
    public Renderer segmentT;
    public Renderer segmentR;
    public Renderer segmentM;
    public Renderer segmentB;
    public Renderer segmentL;

    /// <summary>
    /// Kept between 0 and 5 by IncreaseD and DecreaseD, so it always indexes one of the six-entry
    /// tables. SetD stores its argument as given.
    /// </summary>
    private int d;
    // Use this for initialization
    void Start()
    {
        // Applies the current value so the segments match it from the first frame.
        SetDigit(d);
    }

    public void IncreaseD()
    {
        d++;
        if(d >= 6)
        {
            d = 0;
        }
        SetDigit(d);
    }

    public void DecreaseD()
    {
        d--;
        if(d < 0)
        {
            d = 5;
        }
        SetDigit(d);
    }

    public int GetD()
    {
        return d;
    }

    public void SetD(int newD)
    {
        d = newD;
        SetDigit(d);
    }

    /// <summary>
    /// Each row lists one segment's material for values 0 to 5. For example, value 1 lights the
    /// top, bottom and left segments.
    /// </summary>
    public void SetDigit(int d)
    {
        segmentT.material = new Material[] { onMaterial, onMaterial, onMaterial, offMaterial, offMaterial, offMaterial }[d];
        segmentR.material = new Material[] { onMaterial, offMaterial, onMaterial, onMaterial, onMaterial, onMaterial }[d];
        segmentM.material = new Material[] { onMaterial, offMaterial, offMaterial, onMaterial, onMaterial, onMaterial }[d];
        segmentB.material = new Material[] { offMaterial, onMaterial, offMaterial, offMaterial, onMaterial, onMaterial }[d];
        segmentL.material = new Material[] { onMaterial, onMaterial, offMaterial, offMaterial, offMaterial, onMaterial }[d];
    }
}
