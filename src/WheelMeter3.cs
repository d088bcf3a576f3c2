/*
 * A three-segment meter whose segments are lit by separate calls; CheckSegments raises callback
 * the first time all three are lit. The save holds the three lit flags as space-separated
 * booleans.
 */
using UnityEngine;
using UnityEngine.Events;

public class WheelMeter3 : Saveable
{
    public Material litMaterial;
    public Renderer segment1, segment2, segment3;
    private bool lit1, lit2, lit3, activated;

    public UnityEvent callback;

    private void Awake()
    {
        lit1 = false;
        lit2 = false;
        lit3 = false;
        activated = false;
    }

    public void LightSegment1()
    {
        segment1.material = litMaterial;
        lit1 = true;
    }

    public void LightSegment2()
    {
        segment2.material = litMaterial;
        lit2 = true;
    }

    public void LightSegment3()
    {
        segment3.material = litMaterial;
        lit3 = true;
    }

    /// <summary>
    /// Lighting a segment never raises callback by itself; only this check does.
    /// </summary>
    public void CheckSegments()
    {
        if (lit1 && lit2 && lit3 && !activated)
        {
            activated = true;
            callback.Invoke();
        }
    }

    public override string Save()
    {
        // Joining bools gives text such as "True False True", which Load splits on spaces and
        // reads back with bool.Parse.
        return lit1 + " " + lit2 + " " + lit3;
    }

    public override void Load(string saveData)
    {
        string[] split = saveData.Split(' ');
        lit1 = bool.Parse(split[0]);
        lit2 = bool.Parse(split[1]);
        lit3 = bool.Parse(split[2]);
        // Restoring activated from the flags keeps a meter that was full when saved from raising
        // callback again.
        activated = lit1 && lit2 && lit3;
        if (lit1)
        {
            segment1.material = litMaterial;
        }
        if (lit2)
        {
            segment2.material = litMaterial;
        }
        if (lit3)
        {
            segment3.material = litMaterial;
        }
    }
}
