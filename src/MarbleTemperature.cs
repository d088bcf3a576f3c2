/*
 * Tracks a 0..1 overheating value for the ball, feeds it to the gauge, plays warnings while it
 * rises and explodes the ball when it reaches 1. Heat sets a rate, and Update eases that rate back
 * to a constant cooling rate. The static methods go through the instance stored in Awake.
 */
using UnityEngine;
using TMPro;

public class MarbleTemperature : MonoBehaviour
{
    private float temperature;
    /// <summary>
    /// Resting rate is -0.1 per second. Each frame, the excess above that shrinks by a factor of (1
    /// - Time.deltaTime × 10), so a single Heat call fades quickly unless it is repeated.
    /// </summary>
    private float temperatureDelta = -0.5f / 5f;

    public AudioSource source;
    public AudioClip beep;
    public AudioClip alarm;
    private float soundT;

    private static MarbleTemperature instance;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        //increment / decrement temperature
        temperatureDelta = (-0.5f / 5f) + Mathf.Lerp(temperatureDelta + (0.5f / 5f), 0f, Time.deltaTime * 10f);
        temperature += temperatureDelta * Time.deltaTime;
        temperature = Mathf.Clamp01(temperature);

        //set gauge
        TemperatureGauge.SetTemperature(temperature);

        //sound
        soundT += Time.deltaTime;
        // Sounds play only while heating: an alarm every 0.5 s above 0.8, and a beep every 2 s
        // above 0.2.
        if (temperatureDelta > 0f)
        {
            if (temperature > 0.8f)
            {
                if (soundT > 0.5f)
                {
                    soundT = 0f;
                    source.PlayOneShot(alarm);
                }
            }
            else if (temperature > 0.2f)
            {
                if (soundT > 2f)
                {
                    soundT = 0f;
                    source.PlayOneShot(beep);
                }
            }
        }

        //explode
        if (temperature == 1f)
        {
            // Clamp01 makes exact equality reachable, so this runs every frame while the
            // temperature is pinned at 1.
            GetComponent<MarbleControl>().Explode(false);
        }
    }

    public static void Heat(float desiredDelta)
    {
        // Self upgrade slot 3 cuts the requested rate by a third, e.g. 0.6 becomes 0.4.
        if (MarbleUpgrades.instance.selfUpgrades[3])
        {
            desiredDelta /= 1.5f;
        }
        instance.temperatureDelta = desiredDelta;
    }

    public static void ResetHeat()
    {
        instance.temperature = 0f;
        TemperatureGauge.SetTemperature(0f);
    }

    public static float GetTemperature()
    {
        return instance.temperature;
    }
}
