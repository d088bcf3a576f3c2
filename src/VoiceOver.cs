using UnityEngine;

//One voice line, played from this object's AudioSource; it can be played again
public class VoiceOver : MonoBehaviour
{
    public void StartAudioClip()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.Stop();
        source.Play();
    }
}
