/*
 * Menu item that cycles the live shader settings through a list of presets, and labels the current
 * state with the first preset it equals, or as custom. A change copies the chosen preset into
 * GraphicsSettingsSystem.currentSettings by a JSON round trip, overwriting that shared object in
 * place.
 */
using UnityEngine;
using TMPro;

public class QualityAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public ShaderSettings[] presets;

    public void AdjustLeft()
    {
        ShaderSettings prev = null;
        // Scanning from the end means that, if several presets match, the lowest index decides the
        // step; with no match, the last preset is used.
        for (int i = presets.Length - 1; i >= 0; i--)
        {
            if (presets[i].Equals(GraphicsSettingsSystem.currentSettings))
            {
                if (i == 0)
                {
                    prev = presets[presets.Length - 1];
                }
                else
                {
                    prev = presets[i - 1];
                }
            }
        }
        if (prev == null)
        {
            prev = presets[presets.Length - 1];
        }
        // Copying means currentSettings never aliases a preset, so later edits leave the presets
        // intact.
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(prev), GraphicsSettingsSystem.currentSettings);
    }

    public void AdjustRight()
    {
        ShaderSettings next = null;
        // Scanning forward means the highest matching index decides; with no match, the first
        // preset is used.
        for (int i = 0; i < presets.Length; i++)
        {
            if (presets[i].Equals(GraphicsSettingsSystem.currentSettings))
            {
                if (i == presets.Length - 1)
                {
                    next = presets[0];
                }
                else
                {
                    next = presets[i + 1];
                }
            }
        }
        if (next == null)
        {
            next = presets[0];
        }
        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(next), GraphicsSettingsSystem.currentSettings);
    }

    public string GetCurrentValue()
    {
        foreach (var preset in presets)
        {
            if (preset.Equals(GraphicsSettingsSystem.currentSettings))
            {
                return preset.settingsName;
            }
        }
        return "custom";
    }
}
