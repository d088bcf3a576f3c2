/*
 * Starts the boss intro when the player enters while the boss is waiting, and starts its music
 * four seconds later.
 */
using UnityEngine;

public class OktossTrigger : MonoBehaviour
{
    public Oktoss oktoss;
    public AudioSource oktossMusic;

    public Cutscene cutscene;

    /// <summary>
    /// Starts well past four so no music plays until the trigger resets it to zero; Update then
    /// plays once, on the frame where t crosses four.
    /// </summary>
    float t = 999;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player"
            && oktoss != null
            && oktoss.GetState() == Oktoss.OktossState.IDLE)
        {
            oktoss.SetState(Oktoss.OktossState.INTRO);
            t = 0;
            cutscene.StartCutscene();
            GetComponent<DelayShowTitle>().ShowTitle();
        }
    }

    private void Update()
    {
        t += Time.deltaTime;
        if (t > 4 && t - Time.deltaTime <= 4)
        {
            oktossMusic.Play();
        }
    }
}
