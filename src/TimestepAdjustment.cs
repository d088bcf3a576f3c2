/*
 * Menu item that steps Time.fixedDeltaTime through fixed intervals, shows it as steps per second,
 * and saves after each change.
 */
using UnityEngine;

public class TimestepAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    float[] stepIntervals = {.001f, .002f, .005f, .01f, .02f, .05f};

    public void AdjustLeft()
    {
        // Left lengthens the interval: from 0.02 it finds 0.02 and sets 0.05, which shows as 20.
        int i = stepIntervals.Length - 2;
        for (; i >= 0; i--)
        {
            if (stepIntervals[i] <= Time.fixedDeltaTime) break;
        }
        Time.fixedDeltaTime = stepIntervals[i + 1];
        InputSystem.instance.SaveMiscellaneous();
    }

    public void AdjustRight()
    {
        // Right shortens the interval, stopping at 0.001 (1000 per second).
        int i = 1;
        for (; i < stepIntervals.Length; i++)
        {
            if (stepIntervals[i] >= Time.fixedDeltaTime) break;
        }
        Time.fixedDeltaTime = stepIntervals[i - 1];
        InputSystem.instance.SaveMiscellaneous();
    }

    public string GetCurrentValue()
    {
        return "" + Mathf.RoundToInt(1f / Time.fixedDeltaTime);
    }
}
