/*
 * Loops one AudioSource between startSample and endSample and turns its position into a beat
 * count. SetClipIndex picks a later beat that is a multiple of 8; over the last beat before it,
 * pitch slows to a scratch, then the new clip plays from that beat's position.
 */
using UnityEngine;

public class RecordScratchLoopPoints : MusicInterface
{
    public int startSample;
    public int endSample;
    public float bpm;
    public AudioClip[] clips;

    private float beatNumber;
    private int targetIndex;
    /// <summary>
    /// Any value below -50 means no switch is pending.
    /// </summary>
    private float targetBeat = -100;
    private bool executingScratch;
    private float globalFade = 1.0f;
    private float globalFadeSpeed;

    private void Update()
    {
        AudioSource song = GetComponent<AudioSource>();
        song.volume = Mathf.Sqrt(globalFade);
        // A speed of 1 covers the whole 0-to-1 fade in one second.
        globalFade = Mathf.Clamp01(globalFade + Time.deltaTime * globalFadeSpeed / 1.0f);
        if (song.timeSamples >= endSample)
        {
            song.timeSamples += startSample - endSample;
        }
        if (executingScratch)
        {
            //Ignore existing beat counting
            beatNumber += Time.unscaledDeltaTime / 60.0f * bpm;
        }
        else
        {
            // Example: at bpm 120, 88200 samples past startSample gives 2 beats.
            beatNumber = ((song.timeSamples - startSample) / 44100.0f) / 60.0f * bpm;
        }
        if (targetBeat > -50)
        {
            if (beatNumber >= targetBeat)
            {
                executingScratch = false;

                //Clear scratchy
                song.clip = clips[targetIndex];
                song.Play();
                song.timeSamples = (int)(targetBeat / bpm * 60.0f * 44100.0f + startSample);
                song.pitch = 1;

                targetBeat = -100;
            }
            else if (beatNumber >= targetBeat - 1)
            {
                //Execute scratchy! The vinyl noise clip will have been recorded at 120BPM to be quantized to any BPM track
                song.pitch = targetBeat - beatNumber;
                // Slowed pitch stalls the sample position, so beats now advance on unscaled time
                // instead.
                executingScratch = true;
            }
        }
        else
        {
            targetBeat = -100;
        }
    }

    /// <summary>
    /// Example: beat 13.2 gives ceil(14.2/8)*8 = 16, and beat 7.5 gives 16, not 8, leaving at least
    /// one beat for the scratch.
    /// </summary>
    public void SetClipIndex(int index)
    {
        if (targetIndex == index) return;
        targetIndex = index;

        //Round up for beats to get a consistent scratch
        targetBeat = Mathf.Ceil((beatNumber + 1f) / 8f) * 8f;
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
