/*
 * Crossfades between parallel, sample-aligned AudioSources over fadeTime, with a global fade
 * applied on top. Only the target source is looped.
 */
using UnityEngine;

public class VerticalMixingLoopPoints : MusicInterface
{
    public int startSample;
    public int endSample;
    public float fadeTime; //time in seconds to fade
    public AudioSource[] sources;

    private float fade = 1f;
    private int previousSource;
    private int targetSource;
    private float globalFade = 1.0f;
    private float globalFadeSpeed;

    private void Update()
    {
        //Looping
        if (sources[targetSource].timeSamples >= endSample)
        {
            // The other sources follow the target through the resync below.
            sources[targetSource].timeSamples += startSample - endSample;
        }
        //Audio fading
        foreach (AudioSource src in sources)
        {
            if (src == sources[targetSource])
            {
                // Global fade uses a square root, so 0.25 gives half volume.
                src.volume = fade * Mathf.Sqrt(globalFade);
            }
            else if (src == sources[previousSource])
            {
                src.volume = (1f - fade) * Mathf.Sqrt(globalFade);
            }
            else
            {
                src.volume = 0;
            }
        }
        foreach (AudioSource src in sources)
        {
            if (src.volume == 0)
            {
                // Silent sources are kept at the target's position, so they enter in sync when
                // faded up.
                src.timeSamples = sources[targetSource].timeSamples;
            }
        }
        fade = Mathf.Min(1f, fade + Time.deltaTime / fadeTime);
        globalFade = Mathf.Clamp01(globalFade + Time.deltaTime * globalFadeSpeed / fadeTime);
    }

    public void SetSource(int sourceIndex)
    {
        if (sourceIndex == targetSource) return;
        // Turning back mid-fade keeps volumes steady: with A target at 0.3 and B previous at 0.7,
        // choosing B gives fade 0.7, so B stays at 0.7 and A at 0.3.
        if (sourceIndex == previousSource)
        {
            fade = 1f - fade;
        }
        else
        {
            // Otherwise the new source starts silent, and the old previous source drops to zero at
            // once.
            fade = 0f;
        }
        previousSource = targetSource;
        targetSource = sourceIndex;
    }

    public override void GlobalFadeIn()
    {
        globalFadeSpeed = 1;
    }

    public override void GlobalFadeOut()
    {
        globalFadeSpeed = -1;
    }
}
