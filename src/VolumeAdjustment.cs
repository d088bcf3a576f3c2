/*
 * Menu item that steps one exposed AudioMixer parameter in 5 dB steps between -80 and 20 dB, and
 * saves the audio settings after each change.
 */
using UnityEngine;
using UnityEngine.Audio;
using TMPro;

public class VolumeAdjustment : MonoBehaviour, Adjustment, HasMenuValue
{
    public AudioMixer mixer;
    public string volumeName;

    public void AdjustLeft()
    {
        float volume;
        mixer.GetFloat(volumeName, out volume);
        // Snaps to the 5 dB grid before stepping, so -12 rounds up to -10 and then becomes -15.
        volume = Mathf.Ceil(volume / 5f) * 5f;
        volume -= 5;
        if (volume < -80)
        {
            volume = -80;
        }
        mixer.SetFloat(volumeName, volume);

        AudioSettingsSystem.SaveSettings();
    }

    public void AdjustRight()
    {
        float volume;
        mixer.GetFloat(volumeName, out volume);
        // Floors before stepping, so -12 becomes -15 and then -10.
        volume = Mathf.Floor(volume / 5f) * 5f;
        volume += 5;
        if (volume > 20)
        {
            volume = 20;
        }
        mixer.SetFloat(volumeName, volume);

        AudioSettingsSystem.SaveSettings();
    }

    public string GetCurrentValue()
    {
        float volume;
        mixer.GetFloat(volumeName, out volume);
        return Mathf.RoundToInt(volume) + " dB";
    }
}
