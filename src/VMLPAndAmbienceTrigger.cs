/*
 * On entry of a MainCamera-tagged collider, it selects a music source and an ambience mix; either
 * reference may be left empty.
 */
using UnityEngine;

public class VMLPAndAmbienceTrigger : MonoBehaviour
{
    public VerticalMixingLoopPoints music;
    public VerticalMixingMultiple ambience;
    public int musicIndex;
    public int ambienceIndex;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            if (music != null) music.SetSource(musicIndex);
            if (ambience != null) ambience.SetMix(ambienceIndex);
        }
    }
}
