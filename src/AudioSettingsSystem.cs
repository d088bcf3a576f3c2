using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class AudioSettingsSystem : MonoBehaviour
{
    public AudioMixer mixer; //No sliders, since we aren't creating any UI

    public string[] volumes;

    private static AudioSettingsSystem instance;

    private void Start()
    {
        //Load the settings
        instance = this;
        LoadSettings();
    }
    public static void LoadSettings()
    {
        foreach (string volume in instance.volumes)
        {
            //Set the volumes from PlayerPrefs if they exist, otherwise use a default value
            float volumeDefaultVal = 0;
            if(volume == "MusicVolume")
            {
                volumeDefaultVal = -10; //Slightly quieter, as we might get a lot of music if we lean into vertical mixing
            }
            float volumeValue = PlayerPrefs.GetFloat(volume, volumeDefaultVal);
            instance.mixer.SetFloat(volume, volumeValue);
        }
    }

    public static void SaveSettings()
    {
        foreach (string volume in instance.volumes)
        {
            //Get the number, extract it, and save it to PlayerPrefs
            float valueNum;
            instance.mixer.GetFloat(volume, out valueNum);
            PlayerPrefs.SetFloat(volume, valueNum);
            PlayerPrefs.Save();
        }
    }
}
