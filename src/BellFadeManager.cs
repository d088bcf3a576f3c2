/*
 * Keeps five expanding ripple rings in a circular buffer. Each frame it grows them, starts the
 * fade of each registered platform whose distance a ring front just passed, and hands all five
 * rings to every platform's material.
 */
using UnityEngine;
using System.Collections.Generic;

public class BellFadeManager : MonoBehaviour
{

    static BellFadeManager instance;

    float[] rippleDistance;
    Vector4[] ripplePosition;
    int rippleI;

    List<BellFadePlatform> platforms;

    void Awake()
    {
        instance = this;
        platforms = new List<BellFadePlatform>();

        // A distance of 50 or more marks a slot inactive, so all slots start idle.
        rippleDistance = new float[] { 50f, 50f, 50f, 50f, 50f };
        ripplePosition = new Vector4[5];
        rippleI = 0;
    }

    public static void RegisterPlatform(BellFadePlatform platform)
    {
        instance.platforms.Add(platform);
    }

    public static void Ripple(Vector3 position)
    {
        // The index advances before writing, so a new ripple overwrites the oldest slot and the
        // first call fills slot 1.
        instance.rippleI++;
        if (instance.rippleI >= 5)
        {
            instance.rippleI = 0;
        }

        instance.ripplePosition[instance.rippleI] = position;
        instance.rippleDistance[instance.rippleI] = 0f;
    }

    void Update()
    {
        for (int i = 0; i < 5; i++)
        {
            rippleDistance[i] += 5f * Time.deltaTime;

            if (rippleDistance[i] < 50f)
            {
                foreach (BellFadePlatform platform in platforms)
                {
                    float dist = (platform.transform.position - new Vector3(ripplePosition[i].x, ripplePosition[i].y, ripplePosition[i].z)).magnitude;
                    // This is true only in the frame the front crosses the platform. At 5 units a
                    // second, a platform 12 units away triggers about 2.4 seconds after the
                    // ripple.
                    if (dist <= rippleDistance[i] && dist > rippleDistance[i] - 5f * Time.deltaTime)
                    {
                        platform.StartFade();
                    }
                }
            }   
        }

        foreach(BellFadePlatform platform in platforms)
        {
            platform.SetRipples(ripplePosition, rippleDistance);
        }
    }
}
