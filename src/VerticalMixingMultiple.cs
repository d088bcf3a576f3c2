/*
 * Blends every source's volume between two preset mixes over fadeTime; each mix needs a volume for
 * every source.
 */
using System;
using UnityEngine;

public class VerticalMixingMultiple : MonoBehaviour
{
    [Serializable]
    public class VMMMix
    {
        public float[] volumes;
    }

    public float fadeTime;
    public AudioSource[] sources;
    public VMMMix[] mixes;

    private float fade = 1f;
    private int previousMix;
    private int targetMix;

    private void Update()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            float p = mixes[previousMix].volumes[i];
            float t = mixes[targetMix].volumes[i];
            // Blends squared volumes: p = 1, t = 0 at fade 0.5 gives about 0.707, not 0.5.
            sources[i].volume = Mathf.Sqrt((1f - fade) * p * p + fade * t * t);
        }
        fade = Mathf.Min(1f, fade + Time.deltaTime / fadeTime);
    }

    public void SetMix(int mixIndex)
    {
        if (mixIndex == targetMix) return;
        // Turning back mid-fade flips fade, so the volumes do not jump.
        if (mixIndex == previousMix)
        {
            fade = 1f - fade;
        }
        else
        {
            fade = 0f;
        }
        previousMix = targetMix;
        targetMix = mixIndex;
    }
}
