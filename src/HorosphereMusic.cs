/*
 * Filters the music by camera height in geometryBase space: 192 units up is neutral, 384 or more
 * raises the high-pass to 1000 Hz, and 0 or less lowers the low-pass from 22000 to 220 Hz.
 */
using UnityEngine;
using UnityEngine.Audio;

public class HorosphereMusic : MonoBehaviour
{
    public Transform geometryBase;
    public AudioMixer mixer;

    private void Update()
    {
        float yDiff = (geometryBase.InverseTransformPoint(Camera.main.transform.position).y - 192) / 192;
        float h = Mathf.Clamp01(yDiff);
        float l = Mathf.Clamp01(-yDiff);

        mixer.SetFloat("MusicHighPassEnable", 0);
        mixer.SetFloat("MusicHighPassFreq", Mathf.Pow(10, 3 * h));
        mixer.SetFloat("MusicLowPassFreq", 22000 / Mathf.Pow(10, 2 * l));
    }
}
