/*
 * Loops the attached AudioSource by jumping back from endSample to startSample.
 */
using UnityEngine;

public class LoopPoints : MonoBehaviour
{
    public int startSample;
    public int endSample;

    private void Update()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source.timeSamples >= endSample)
        {
            // Keeps the overshoot: with start 1000 and end 5000, 5003 becomes 1003.
            source.timeSamples += startSample - endSample;
        }
    }
}
