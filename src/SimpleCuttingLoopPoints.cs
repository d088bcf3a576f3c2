/*
 * Loops the current entry of a clip list between its own sample points. ChangeClip stops playback,
 * swaps in another clip and restarts it.
 */
using System;
using UnityEngine;

public class SimpleCuttingLoopPoints : MonoBehaviour
{
    [Serializable]
    public class LoopPointClip
    {
        public AudioClip clip;
        public int startSample;
        public int endSample;
    }

    public LoopPointClip[] clips;
    private int clipIndex;

    private void Update()
    {
        AudioSource song = GetComponent<AudioSource>();
        if (song.timeSamples >= clips[clipIndex].endSample)
        {
            song.timeSamples += clips[clipIndex].startSample - clips[clipIndex].endSample;
        }
    }

    public void ChangeClip(int newClipIndex)
    {
        // Index 0 is current from the start, so ChangeClip(0) does nothing until another index is
        // chosen.
        if (newClipIndex == clipIndex) return;
        AudioSource song = GetComponent<AudioSource>();

        song.Stop();

        clipIndex = newClipIndex;
        song.clip = clips[clipIndex].clip;
        // The new clip plays from sample 0, not from its startSample.
        song.timeSamples = 0;

        song.Play();
    }

    public int GetClipNumber()
    {
        return clipIndex;
    }
}
