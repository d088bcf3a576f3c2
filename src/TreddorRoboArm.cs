/*
 * Animates a gantry claw as a timed state machine. It idles at rest, hovers over the marble,
 * descends and closes, carries the marble to a fixed drop point while overriding its position,
 * then opens and idles. Positions are in this object's local space and are split across three
 * track transforms. ChangeMode resets the timer and records the claw's current position, so each
 * move starts from where the claw is, even when a grab interrupts another move.
 */
using UnityEngine;

public class TreddorRoboArm : MonoBehaviour 
{
    public Transform xTrack;
    public Transform yTrack;
    public Transform zTrack;

    public Transform clawBase;
    public Transform clawArm1;
    public Transform clawArm2;

    /// <summary>
    /// Last claw position; servo pitch is derived from the change since the previous frame.
    /// </summary>
    private Vector3 prevPosition = new Vector3(15f, 17f, -77f);
    private Vector3 idlePosition = new Vector3(15f, 17f, -77f);
    private Vector3 dropPosition = new Vector3(0, 4, -13);

    public AudioSource servoSource;
    public AudioSource clampSource;

    private enum RoboArmMode
    {
        IDLE,
        HOVER_BALL,
        GRAB_BALL,
        CARRY_BALL,
        DROP_BALL,
    }

    private RoboArmMode mode;
    private float modeT;

    public Vector3 modeStartPosition;
    
    /// <summary>
    /// Smoothed local marble position. It chases the real one at up to 50 units per second, so the
    /// claw does not snap to it.
    /// </summary>
    private Vector3 playerPosition;


    private void ChangeMode(RoboArmMode newMode)
    {
        mode = newMode;
        modeT = 0;
        modeStartPosition = transform.InverseTransformPoint(clawBase.position);
    }

    /// <summary>
    /// Smoothstep clamped to the range 0 to 1, computed as 3t²-2t³; for example 0.25 gives 0.15625
    /// and 0.5 gives 0.5.
    /// </summary>
    private float Cubic(float t)
    {
        if(t < 0)
        {
            return 0;
        }
        if(t > 1)
        {
            return 1;
        }
        return t*t*(-2 * t + 3);
    }

    private void SetClawPosition(Vector3 relativePos) 
    {
        // Pitch is claw speed divided by 15, so 15 units per second plays at normal pitch and a
        // still claw gives pitch 0.
        servoSource.pitch = (relativePos - prevPosition).magnitude / Time.deltaTime / 15;
        prevPosition = relativePos;
        // Local x drives the x track, negated local z drives the y track, and local y minus 21
        // drives the z track.
        xTrack.transform.localPosition = new Vector3(relativePos.x, 18, 0);
        yTrack.transform.localPosition = new Vector3(0, -relativePos.z, 3);
        zTrack.transform.localPosition = new Vector3(0, 0, relativePos.y - 21);
    }

    /// <summary>
    /// Arms sit at ±openRadius on local y; the modes below use 0.4 as open and 0.2 as closed.
    /// </summary>
    private void SetClawOpen(float openRadius)
    {
        clawArm1.transform.localPosition = new Vector3(0, -openRadius, 0);
        clawArm2.transform.localPosition = new Vector3(0, openRadius, 0);
    }

    private void Start()
    {
        // Starting at rest keeps the first hover from beginning at the origin.
        playerPosition = idlePosition;
        ChangeMode(RoboArmMode.IDLE);
    }

    private void Update() 
    {
        // With no Player-tagged object, the last known target is kept.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if(players.Length != 0)
        {
            //move toward player
            playerPosition = Vector3.MoveTowards(playerPosition, transform.InverseTransformPoint(players[0].transform.position), Time.deltaTime * 50);
        }

        modeT += Time.deltaTime;


        switch(mode)
        {
            //used / hovering to spin
            case RoboArmMode.IDLE:
            //move to rest position, point to center
            Vector3 idlePos = Vector3.Lerp(modeStartPosition, idlePosition, Cubic(modeT * 0.3f));
            SetClawPosition(idlePos);
            break;
            
            case RoboArmMode.HOVER_BALL:
            //move to above ball
            Vector3 lookAt = playerPosition + Vector3.up * 1.2f;
            // Reaches 1.2 units above the marble in 1 second, then starts the grab.
            Vector3 newPos = Vector3.Lerp(modeStartPosition, lookAt, Cubic(modeT));
            SetClawPosition(newPos);
            if(modeT > 1)
            {
                ChangeMode(RoboArmMode.GRAB_BALL);
            }
            break;
            
            case RoboArmMode.GRAB_BALL:
            //move till you collide with ball
            Vector3 touchPos = playerPosition + Vector3.up * 0.2f;
            // Descends to 0.2 above the marble in 0.5 seconds. Between 0.5 and 0.6 seconds the
            // claw closes from 0.4 to 0.2; at 0.55 seconds it is 0.3.
            Vector3 finalPos = Vector3.Lerp(modeStartPosition, touchPos, Cubic(modeT * 2));
            SetClawPosition(finalPos);
            if(modeT > 0.5f)
            {
                SetClawOpen(0.4f - 0.2f * Mathf.Min(0.1f,(modeT - 0.5f)) * 10);
            }
            // At 0.6 seconds the marble's controls are disabled and carrying begins.
            if(modeT > 0.6f)
            {
                // disable controls for ball
                clampSource.Play();
                Camera.main.GetComponent<MarbleCamera>().marble.DisableControls();
                ChangeMode(RoboArmMode.CARRY_BALL);
            }
            break;
            
            case RoboArmMode.CARRY_BALL:
            // move towards ball dropper
            Vector3 dropStart = modeStartPosition;
            // Travels to dropPosition over 3 seconds, and the marble is set 0.2 below the claw
            // each frame so it rides along.
            Vector3 dropPos = Vector3.Lerp(dropStart, dropPosition, Cubic(modeT / 3));
            SetClawPosition(dropPos);

            //move ball
            Camera.main.GetComponent<MarbleCamera>().marble.transform.position = transform.TransformPoint(dropPos - Vector3.up * 0.2f);

            // set open open mode when got there
            if(modeT > 3)
            {
                // Controls come back before the claw opens.
                Camera.main.GetComponent<MarbleCamera>().marble.EnableControls();
                ChangeMode(RoboArmMode.DROP_BALL);
            }
            break;
            
            case RoboArmMode.DROP_BALL:
            //open up
            SetClawOpen(0.2f + 0.2f * Mathf.Min(0.1f,(modeT)) * 10);
            //idle
            if(modeT > 0.1f)
            {
                ChangeMode(RoboArmMode.IDLE);
            }
            break;
        }

    }

    public void GrabTheMarble()
    {
        // Restarts from HOVER_BALL whatever mode is running. IsIdle turns true as soon as the drop
        // ends, while the claw is still travelling back.
        ChangeMode(RoboArmMode.HOVER_BALL);
        //this will take precedence over whatever else it is doing
    }
    
    public bool IsIdle()
    {
        return mode == RoboArmMode.IDLE;
    }

    public void ResetArm()
    {
        // Ends any carry by jumping to IDLE and re-enabling the marble's controls; the claw then
        // glides back from wherever it is.
        playerPosition = idlePosition;
        ChangeMode(RoboArmMode.IDLE);

        Camera.main.GetComponent<MarbleCamera>().marble.EnableControls();
    }
}
