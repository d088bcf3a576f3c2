/*
 * When a MainCamera-tagged collider enters, it switches the music clip and ambience mix; both
 * references must be assigned.
 */
using UnityEngine;

public class RSLPAndAmbienceTrigger : MonoBehaviour
{
    public RecordScratchLoopPoints music;
    public VerticalMixingMultiple ambience;
    public int musicIndex;
    public int ambienceIndex;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            music.SetClipIndex(musicIndex);
            ambience.SetMix(ambienceIndex);
        }
    }
}
