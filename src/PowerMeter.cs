/*
 * Sums pump power into three channels and shows it on three 25-segment meters against per-channel
 * thresholds. Reaching a threshold turns on shower1, the wheel and its audio, or shower2, in
 * channel order. All of it is recomputed from scratch each frame.
 */
using UnityEngine;

public class PowerMeter : MonoBehaviour
{
    public int[] thresholds;

    [System.Serializable]
    public class MeterPump
    {
        public int power;
        public PistonUnswitcher[] pistons;
    }
    public MeterPump[] pumps;

    public Transform[] meters;
    public Renderer[] icons;

    public Material meter1;
    public Material meter2;
    public Material meter3;
    public Material meter4;

    public FerrisWheel wheel;
    public GameObject shower1;
    public GameObject shower2;

    public AudioSource[] pumpSounds;

    private void Update()
    {
        int[] powers = new int[3];

        int j;
        
        for (int i = 0; i < pumps.Length; i++)
        {
            j = -1;
            // Later checks overwrite earlier ones, so the highest switched piston decides: pistons
            // 0 and 2 both in send the power to channel 2.
            if (pumps[i].pistons[0].IsSwitched())
            {
                j = 0;
            }
            if (pumps[i].pistons[1].IsSwitched())
            {
                j = 1;
            }
            if (pumps[i].pistons[2].IsSwitched())
            {
                j = 2;
            }
            if (j > -1)
            {
                if (!pumpSounds[i].isPlaying)
                {
                    pumpSounds[i].Play();
                }
                powers[j] += pumps[i].power;
            }
            else if (pumpSounds[i].isPlaying)
            {
                pumpSounds[i].Stop();
            }
        }

        for (int i = 0; i < 3; i++)
        {
            // Segment j is sorted by two tests, below threshold or not and filled (j < power) or
            // not: threshold 10, power 4 gives segments 0-3 meter2, 4-9 meter1, 10-24 meter3.
            for (j = 0; j < 25; j++)
            {
                Renderer m = meters[i].GetChild(j).GetComponent<Renderer>();

                if (j < thresholds[i] && powers[i] <= j)
                {
                    m.material = meter1;
                }
                else if (j < thresholds[i])
                {
                    m.material = meter2;
                }
                else if (powers[i] <= j)
                {
                    m.material = meter3;
                }
                else
                {
                    m.material = meter4;
                }
            }

            // The icon uses meter1 while power is short of the threshold and meter2 once it is
            // reached.
            if (powers[i] < thresholds[i])
            {
                icons[i].material = meter1;
            }
            else
            {
                icons[i].material = meter2;
            }
        }

        shower1.SetActive(powers[0] >= thresholds[0]);

        wheel.enabled = powers[1] >= thresholds[1];
        wheel.GetComponent<AudioSource>().enabled = wheel.enabled;

        shower2.SetActive(powers[2] >= thresholds[2]);
    }
}
