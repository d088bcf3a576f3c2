/*
 * Menu item that steps OverlayCamera.normalTimeScale through a fixed ladder of speeds from 0.1 to
 * 4, saving after each change.
 */
using UnityEngine;

public class TimescaleAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    float[] timeScales = { .1f, .25f, .4f, .5f, .6f, .75f, .9f, 1f, 1.25f, 1.5f, 1.75f, 2f, 2.5f, 3f, 4f };

    public void AdjustLeft()
    {
        // Takes the entry below the first one at or above the current scale, stopping at 0.1; e.g.
        // from 0.7 it finds 0.75 and sets 0.6.
        int i = 1;
        for (; i < timeScales.Length; i++)
        {
            if (timeScales[i] >= OverlayCamera.normalTimeScale) break;
        }
        OverlayCamera.normalTimeScale = timeScales[i - 1];
        InputSystem.instance.SaveMiscellaneous();
    }

    public void AdjustRight()
    {
        // Takes the entry after the last one at or below the current scale, stopping at 4; e.g.
        // from 0.7 it sets 0.75.
        int i = timeScales.Length - 2;
        for (; i >= 0; i--)
        {
            if (timeScales[i] <= OverlayCamera.normalTimeScale) break;
        }
        OverlayCamera.normalTimeScale = timeScales[i + 1];
        InputSystem.instance.SaveMiscellaneous();
    }

    public string GetCurrentValue()
    {
        return "" + OverlayCamera.normalTimeScale;
    }
}
