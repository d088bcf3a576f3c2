/*
 * Writes fixed values to three music filter parameters on the assigned mixer, once, on Start.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AutoMusicReset : MonoBehaviour
{
    public AudioMixer mixer;

    private void Start()
    {
        mixer.SetFloat("MusicHighPassEnable", -80);
        mixer.SetFloat("MusicHighPassFreq", 10);
        mixer.SetFloat("MusicLowPassFreq", 22000);
    }
}
