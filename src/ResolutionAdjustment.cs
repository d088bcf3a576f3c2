/*
 * Menu item that steps GraphicsSettingsSystem.resolution through the screen's supported
 * resolutions, sorted by width and then height, wrapping at both ends. Steps compare sizes instead
 * of using a stored index, so a current resolution missing from the list still moves to its
 * neighbour in sort order. Refresh rate is not compared.
 */
using System;
using UnityEngine;

public class ResolutionAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{

    Resolution[] resolutions;

    /// <summary>
    /// Orders by width, breaking ties by height; e.g. 1280x720 comes before 1280x1024.
    /// </summary>
    int CompareResolutions(Resolution a, Resolution b)
    {
        if (a.width < b.width)
        {
            return -1;
        }
        else if (a.width > b.width)
        {
            return 1;
        }

        if (a.height < b.height)
        {
            return -1;
        }
        else if (a.height > b.height)
        {
            return 1;
        }

        return 0;
    }

    private void Start()
    {
        resolutions = (Resolution[])Screen.resolutions.Clone();
        Array.Sort(resolutions, CompareResolutions);
    }

    public void AdjustLeft()
    {
        int index = resolutions.Length - 1;
        for (; index >= 0; index--)
        {
            // Finds the largest entry smaller than the current one; if none is smaller, wraps to
            // the largest.
            if (CompareResolutions(resolutions[index], GraphicsSettingsSystem.resolution) < 0) break;
        }
        if (index < 0)
        {
            index = resolutions.Length - 1;
        }
        GraphicsSettingsSystem.resolution = resolutions[index];
    }

    public void AdjustRight()
    {
        int index = 0;
        for (; index < resolutions.Length; index++)
        {
            // Finds the smallest entry larger than the current one; if none is larger, wraps to
            // the smallest.
            if (CompareResolutions(resolutions[index], GraphicsSettingsSystem.resolution) > 0) break;
        }
        if (index >= resolutions.Length)
        {
            index = 0;
        }
        GraphicsSettingsSystem.resolution = resolutions[index];
    }

    public string GetCurrentValue()
    {
        return GraphicsSettingsSystem.resolution.width + " x " + GraphicsSettingsSystem.resolution.height;
    }
}
