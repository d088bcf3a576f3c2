/*
 * Menu item that cycles the selected controller index through -1 (none) and 0..NumControllers()-1,
 * wrapping at both ends, and shows the index one-based.
 */
using UnityEngine;
using TMPro;

public class DS4ControllerAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public void AdjustLeft()
    {
        var i = ControllerFXSystem.GetController();
        i--;
        // Stepping left from -1 wraps to the last controller; with no controllers, that is -1
        // again.
        if (i < -1)
        {
            i = ControllerFXSystem.NumControllers() - 1;
        }
        ControllerFXSystem.SetController(i);
    }

    public void AdjustRight()
    {
        var i = ControllerFXSystem.GetController();
        i++;
        if (i >= ControllerFXSystem.NumControllers())
        {
            i = -1;
        }
        ControllerFXSystem.SetController(i);
    }

    public string GetCurrentValue()
    {
        var i = ControllerFXSystem.GetController();
        if (i < 0)
        {
            return "none";
        }
        else
        {
            // Index 0 shows as controller 1.
            return "controller " + (i + 1);
        }
    }
}
