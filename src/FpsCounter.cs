/*
 * Shows frames per second on a UI Text. It keeps a 40-slot ring buffer of unscaled frame times,
 * seeded at 0.01 s, so the display reads 100 fps at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour
{
    private int numTimes = 40;

    private float[] frameTimes;

    private int frameIndex;

    private void Start()
    {
        frameIndex = 0;
        frameTimes = new float[numTimes];
        for (int i = 0; i < numTimes; i++)
        {
            frameTimes[i] = 0.01f;
        }
    }

    private void Update()
    {
        frameTimes[frameIndex] = Time.unscaledDeltaTime; //NOTE: unscaled!
        frameIndex++;
        if (frameIndex >= numTimes)
        {
            frameIndex = 0;
        }

        //compute average by weighting long square durations

        //first get total duration
        float totalTime = 0;
        for (int j=0; j< numTimes; j++)
        {
            totalTime += frameTimes[j];
        }

        float averageTime = 0;
        for (int j = 0; j < numTimes; j++)
        {
            // Each time is weighted by its share of the total, so slow frames count more. For
            // times 0.01 and 0.03 this gives 0.01*0.25 + 0.03*0.75 = 0.025 s, which shows as 40
            // fps rather than the plain mean's 50.
            averageTime += frameTimes[j] * (frameTimes[j]/ totalTime);
        }

        int fps = Mathf.RoundToInt(1 / averageTime);
        GetComponent<Text>().text = "" + fps + " fps";
    }
}
