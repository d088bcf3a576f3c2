/*
 * Keeps one boss track in step with the fight by jumping the AudioSource playhead between bars. On
 * each frame that crosses into a new bar, Update picks a ground, air or inside section from the
 * boss state and the main camera's IsBack flag. Changing section jumps to that section's entry
 * bar, while staying in a section wraps its last bar back to its loop bar. StartOver resets the
 * section and the bar tracking for a restart.
 */
using UnityEngine;

public class OktossMusic : MonoBehaviour
{
    public Oktoss oktoss;

    enum OktossMusicState { GROUND, AIR, INSIDE }

    /// <summary>
    /// Playback position from the last frame; if its bar differs from the current one, a bar
    /// boundary was just crossed.
    /// </summary>
    private int lastSamples;
    private OktossMusicState musicState;

    void Start()
    {
        musicState = OktossMusicState.GROUND;
        lastSamples = 0;
    }

    int GetBar(int samples)
    {
        // Floors by the bar length in samples: 162831 samples is bar 2.
        return (int)(samples / 81415.38f);
    }

    public void StartOver()
    {
        musicState = OktossMusicState.GROUND;
        lastSamples = 0;
    }

    void Update()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        if (oktoss.GetState() == Oktoss.OktossState.DYING)
        {
            audioSource.Stop();
            return;
        }
        if (GetBar(audioSource.timeSamples) != GetBar(lastSamples))
        {
            int currentBar = GetBar(audioSource.timeSamples);
            int jumpToBar = -1;
            OktossMusicState state;
            
            if (oktoss.GetState() == Oktoss.OktossState.THROWING || oktoss.GetState() == Oktoss.OktossState.TILTING || oktoss.GetState() == Oktoss.OktossState.TILTBACK)
            {
                if(!Camera.main.GetComponent<MarbleCamera>().IsBack())
                {
                    state = OktossMusicState.AIR;
                } 
                else
                {
                    state = OktossMusicState.INSIDE;
                }
            }
            else
            {
                state = OktossMusicState.GROUND;
            }

            if (state != musicState)
            {
                // Entry bars: air to ground 4, air to inside 36, anything to air 27, ground and
                // inside to each other 11.
                if (musicState == OktossMusicState.AIR && state == OktossMusicState.GROUND)
                {
                    jumpToBar = 4;
                }
                else if (musicState == OktossMusicState.AIR) {
                    jumpToBar = 36;
                }
                else if (state == OktossMusicState.AIR) {
                    jumpToBar = 27;
                }
                else {
                    jumpToBar = 11;
                }
                musicState = state;
            }
            else
            {
                if (musicState == OktossMusicState.GROUND)
                {
                    if (currentBar == 61)
                        jumpToBar = 5;
                    if (currentBar == 28)
                        jumpToBar = 12;
                }
                else if(musicState == OktossMusicState.AIR)
                {
                    if (currentBar == 36)
                        jumpToBar = 28;
                }
                else
                {
                    if (currentBar == 60)
                        jumpToBar = 44;
                }
            }
            
            if (jumpToBar != -1)
            {
                // Moving by whole bars keeps the offset within the bar; going from bar 61 to 5
                // adds Ceil(-56 × 81415.38) = -4559261 samples.
                audioSource.timeSamples += (int)Mathf.Ceil((jumpToBar - currentBar) * 81415.38f);
            }
        }
        lastSamples = audioSource.timeSamples;
    }
}
