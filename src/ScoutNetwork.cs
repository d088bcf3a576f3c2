/*
 * A scene-wide alarm reached through a static instance set in Start, so NotifyAllScouts needs that
 * Start to have run. An alert switches music to clip 1 and points every scout at the alert
 * position. Player alerts also notify every BigGun and close every BigDoor. The first alert ever
 * plays a voice-over once, and that flag is saved. Update clears the alarm five seconds after the
 * last alert.
 */
using UnityEngine;

public class ScoutNetwork : Saveable
{
    public Scout[] scouts;
    public BigGun[] bigGuns;
    public BigDoor[] bigDoors;

    /// <summary>
    /// 100 marks "calm". The 5-50 window makes the calm-down run once after an alert, after which
    /// the timer jumps back to 100.
    /// </summary>
    private float scoutTimer = 100;

    private static ScoutNetwork instance;

    public SimpleCuttingLoopPoints music;

    public VoiceOver firstCaughtVO;

    private bool hasBeenCaught;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        scoutTimer += Time.deltaTime;
        if (scoutTimer >= 5f && scoutTimer < 50f)
        {
            music.ChangeClip(0);
            scoutTimer = 100f;
            foreach (Scout s in instance.scouts)
            {
                s.Unnotify();
            }
            foreach (BigGun bg in instance.bigGuns)
            {
                bg.Unnotify();
            }
            foreach (BigDoor bd in instance.bigDoors)
            {
                bd.SetOpen(true);
            }
        }
    }

    public static void NotifyAllScouts(Vector3 position, bool isPlayer = true)
    {
        if(!instance.hasBeenCaught)
        {
            instance.hasBeenCaught = true;
            instance.firstCaughtVO.StartAudioClip();
        }

        instance.music.ChangeClip(1);
        // Each alert restarts the five-second countdown: an alert at 0 s gets cleared by Update at
        // about 5 s.
        instance.scoutTimer = 0;
        foreach (Scout scout in instance.scouts)
        {
            scout.Notify(position);
        }

        if(!isPlayer)
        {
            return; // that way you can shoot them down as you retreat.
        }

        foreach (BigGun bigGun in instance.bigGuns)
        {
            bigGun.Notify(position);
        }

        foreach(BigDoor bigDoor in instance.bigDoors)
        {
            bigDoor.SetOpen(false);
        }
    }

    public override string Save()
    {
        return hasBeenCaught.ToString();
    }


    public override void Load(string saveData)
    {
        hasBeenCaught = bool.Parse(saveData);
    }
}
