/*
 * Applies its reverb values when the camera enters. While the camera stays inside, it keeps
 * resetting the StartingReverb timer, so that script does not reapply its own values.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ReverbTrigger : MonoBehaviour
{
    public AudioMixer mixer;
    public ReverbSetting reverb;
    public StartingReverb mainController; //Excludes Secret Rings

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            mixer.SetFloat("ReverbLevel", reverb.reverbLevel);
            mixer.SetFloat("ReverbDecay", reverb.reverbDecay);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "MainCamera" && mainController != null)
        {
            mainController.NotifyInside();
        }
    }
}
