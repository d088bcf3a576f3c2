/*
 * Runs the ending after the boss. On start it awards 250 ions once, disables the boss, player
 * controls and pausing. It shows the sky at 2 seconds and starts the final music and cutscene at
 * 4. Meanwhile src fades to silence over one second and is then stopped.
 */
using UnityEngine;

public class TheFactoryDeathAndFinalCutsceneManager : MonoBehaviour {

    public AudioSource src;

    public TheFactory boss;

    public GameObject musicController;
    public AudioSource finalMusic;

    public FinalCutscene cutscene;

    float srcVolume = 1;

    void Start()
    {
        // 0 means the award has not been given. Setting the flag first blocks a second award while
        // it stays nonzero.
        if(BossFlagSaving.GetBossIons() == 0)
        {
            BossFlagSaving.SetBossIons(250);
            IonInventory.instance.AddScoreSilent(250);
        }
        boss.enabled = false;

        Invoke("ShowTheSky", 2);
        Invoke("StartTheMusic", 4);
        Camera.main.GetComponent<MarbleCamera>().marble.DisableControls();
        OverlayCamera.gamePauseEnabled = false;
        GetComponent<AudioSource>().Play();
    }

    void Update()
    {
        srcVolume -= Time.deltaTime;
        srcVolume = Mathf.Clamp01(srcVolume);
        src.volume = srcVolume;
        if(srcVolume == 0 && src.isPlaying)
        {
            src.Stop();
        }
    }

    void ShowTheSky()
    {
        musicController.SetActive(true);
        // The HUD is hidden when the sky appears.
        Camera.main.GetComponent<MarbleCamera>().hud.SetActive(false);
    }

    void StartTheMusic()
    {
        finalMusic.Play();
        cutscene.StartCutscene();
    }
}
