/*
 * Drives an encounter in which hp falls from 5 to 0. The first end trigger starts it, each door
 * hit while the arm is idle lowers hp, and reaching 0 opens the doors and ends it. Timers advanced
 * in Update animate the doors and, 5 seconds after each stage starts, set the treadmill speed and
 * block spawning. hp drives the four lock pairs, and only the win is saved. A respawn before
 * winning resets everything to hp 5.
 */
using UnityEngine;
using UnityEngine.Events;

public class TreddorControl : Saveable, HasOnRespawn
{
    public TreddorTreadmill treadmill;
    public TreddorRoboArm roboArm;
    public Transform leftDoor;
    public Transform rightDoor;

    public Material green;
    public Material black;
    public Renderer lock1L, lock1R, lock2L, lock2R, lock3L, lock3R, lock4L, lock4R;

    public Cutscene startScene;
    public Cutscene endScene;

    public AudioSource slamSource;
    public AudioSource knockSource;
    public AudioSource openSource;
    public AudioSource music;

    /// <summary>
    /// 5 means not started, 1 to 4 in progress, and 0 won.
    /// </summary>
    private int hp = 5;

    private bool registered = false;

    /// <summary>
    /// Lock pair n stays green while hp &gt;= 5 - n: at hp 4 all four pairs are green, and each hit
    /// turns one more pair black, starting with pair 1.
    /// </summary>
    private void UpdateLocks()
    {
        lock1L.material = hp >= 4 ? green : black;
        lock1R.material = hp >= 4 ? green : black;
        lock2L.material = hp >= 3 ? green : black;
        lock2R.material = hp >= 3 ? green : black;
        lock3L.material = hp >= 2 ? green : black;
        lock3R.material = hp >= 2 ? green : black;
        lock4L.material = hp >= 1 ? green : black;
        lock4R.material = hp >= 1 ? green : black;
    }

    private void Update() 
    {
        // Waits until the camera's marble exists, then registers for respawn once.
        if(!registered)
        {
            GameObject cam = Camera.main.gameObject;
            //register to respawn
            if(cam.GetComponent<MarbleCamera>() != null && cam.GetComponent<MarbleCamera>().marble != null)
            {
                cam.GetComponent<MarbleCamera>().marble.RegisterRespawn(this);
                registered = true;
            }
        }

        // doorsT is -1 when idle, runs 0 to 0.2 to slam the doors from ±5.8 to 0, and runs 10 to
        // 11 to move them back out to ±5.8. It is clamped at 0.2 and 11, so the doors hold their
        // final position.
        if(doorsT > -0.5f && doorsT < 9.5f)
        {
            doorsT += Time.deltaTime;
            if(doorsT > 0.2f)
            {
                doorsT = 0.2f;
            }
            //open
            leftDoor.localPosition = 5.8f * Vector3.right * (1 - 5 * doorsT);
            rightDoor.localPosition = -5.8f * Vector3.right * (1 - 5 * doorsT);
        }
        else if(doorsT > 9.5f)
        {
            doorsT += Time.deltaTime;
            if(doorsT > 11)
            {
                doorsT = 11;
            }
            leftDoor.localPosition = 5.8f * Vector3.right * (doorsT - 10);
            rightDoor.localPosition = -5.8f * Vector3.right * (doorsT - 10);
        }

        // After 5 seconds the stage is applied once and the timer returns to -1. Speed is
        // 2*(5-hp), for example 2 at hp 4 and 8 at hp 1; blocks appear only at hp 3 and 2, and hp
        // 0 stops the belt.
        if(increaseSpeedT > -0.5f)
        {
            increaseSpeedT += Time.deltaTime;
            if(increaseSpeedT > 5)
            {
                increaseSpeedT = -1;
                //increase speed
                if(hp == 0)
                {
                    treadmill.SetTargetSpeed(0);
                }
                else
                {
                    treadmill.SetTargetSpeed(2 * (5 - hp));
                }
                treadmill.SetUsingBlocks(hp == 2 || hp == 3);
            }
        }
    }

    private float doorsT = -1;
    private float increaseSpeedT = -1;

    public void NotifyEndTrigger()
    {
        // Only a trigger at hp 5 starts the fight; later calls do nothing until a respawn resets
        // hp. A DelayShowTitle component must be on this object.
        if(hp == 5)
        {
            hp = 4;

            doorsT = 0;
            increaseSpeedT = 0;
            roboArm.GrabTheMarble();

            startScene.StartCutscene();
            GetComponent<DelayShowTitle>().ShowTitle();

            slamSource.Play();
            music.Play();
        }
    }

    public void NotifyHitDoor()
    {
        // Hits count only mid-fight and while the arm is idle, so the door cannot be hit while the
        // arm is carrying the marble back.
        if(hp < 5 && roboArm.IsIdle() && hp > 0)
        {
            treadmill.SetUsingBlocks(false);
            hp--;

            knockSource.Play();

            if(hp <= 0)
            {
                // win
                doorsT = 10;
                // Set to 5 so the next frame applies the hp 0 stage at once and stops the
                // treadmill.
                increaseSpeedT = 5;

                endScene.StartCutscene();
                Invoke("StopTheMusic", 2);

                openSource.Play();
            }
            else
            {
                increaseSpeedT = 0;
                roboArm.GrabTheMarble();
            }

            UpdateLocks();
        }
    }

    private void StopTheMusic()
    {
        music.Stop();
    }

    public void OnRespawn()
    {
        // After a win the encounter stays finished. Otherwise the treadmill is cleared and
        // stopped, hp returns to 5, the doors move back out, and the arm releases the marble.
        if(hp == 0)
        {
            //nothing
            return;
        }
        
        treadmill.SetUsingBlocks(false);
        treadmill.GetRidOfBlocks();
        treadmill.SetTargetSpeed(0);
        hp = 5;

        UpdateLocks();

        doorsT = 10;
        increaseSpeedT = -1;

        roboArm.ResetArm();

        music.Stop();
    }

    public override string Save()
    {
        // Saves only whether the fight was won, as "True" or "False".
        return ((hp == 0)).ToString();
    }

    public override void Load(string saveData)
    {
        // bool.Parse throws FormatException on any string other than a boolean.
        bool win = bool.Parse(saveData);
    }
}
