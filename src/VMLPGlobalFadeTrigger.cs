/*
 * On camera entry, it starts the music fading out or in; the fade then runs over the music's
 * fadeTime.
 */
using UnityEngine;

public class VMLPGlobalFadeTrigger : MonoBehaviour
{
    public VerticalMixingLoopPoints vmlp;

    public bool isFadeOut;

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "MainCamera")
        {
            if (isFadeOut)
            {
                vmlp.GlobalFadeOut();
            }
            else
            {
                vmlp.GlobalFadeIn();
            }
        }
    }
}
