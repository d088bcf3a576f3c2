/*
 * Drives a boss that walks on a sphere. Each FixedUpdate first moves and turns the body through a
 * state machine, then places eight two-segment legs from the body pose. The states run IDLE,
 * INTRO, CHASING, then BITING or UNBITING, THROWING, TILTING and TILTBACK. LASERING and SHOOTING
 * are entered after 30 s of chasing or after a TILTBACK, and DYING follows once three levels are
 * passed. A level is passed when every OktossButton of the current OktossLevel is pressed while
 * the body tilts. The player is found each step as the first object tagged "Player".
 */
using UnityEngine;

public class Oktoss : Saveable
{
    public Vector3 sphereCenter;
    public float sphereRadius;
    public Transform[] upperLegs;
    public Transform[] lowerLegs;
    public Transform body;
    public Transform leftPincer;
    public Transform rightPincer;
    /// <summary>
    /// Its parent's rotation is the rest pose the aim is measured from, and laser.up is both the
    /// aim and the bullet direction.
    /// </summary>
    public Transform laser;
    public Renderer laserRenderer;
    public Material yellow;
    public Material red;
    public AudioSource alarmSource;
    public Light topLight;
    public Light frontLight;

    public GameObject bulletPrefab;

    /// <summary>
    /// Indexed by level: BITING shows only levels[level].level, and TILTING waits on
    /// levels[level].buttons.
    /// </summary>
    public OktossLevel[] levels;
    /// <summary>
    /// Count of levels passed; once it reaches 3, TILTBACK starts DYING instead of another laser
    /// round. Only ResetEverything sets it back to 0.
    /// </summary>
    private int level;

    public AudioClip dieClip;
    public GameObject explosion;
    public GameObject ionPrefab;
    public GameObject pcPrefab;
    public Transform dcMarker;
    public Cutscene deathCutscene;

    //Animation constants
    private float legSepAngle = 20; //angle on the 2d plane between the planes containing adjacent leg pairs, in degrees
    private float legRadius = 16; //top of upper leg
    private float legLength = 10; //upper + lower leg length
    private float legSpeed = 3; //rate at which the leg proceeds through the cycle
    private float bodyHeight = 3.5f;
    private float bodyAcceleration = 40;
    private float bodyDamping = 2;
    private float bodyMaxSpeed = 20;
    private float bodyTurnSpeed = 0.6f;
    /// <summary>
    /// Distance kept between the body and the player while chasing; the throw also uses it as the
    /// lever arm for the launch speed.
    /// </summary>
    private float bodyForwardSeparation = 14.7f;
    private float bodyTilt = 0.5f;
    /// <summary>
    /// Degrees per second for the body turn in BITING and UNBITING; bodyBiteSpeed is the same for
    /// the pincers.
    /// </summary>
    private float bodyBiteTurnSpeed = 90;
    private float bodyBiteSpeed = 200;
    /// <summary>
    /// Forward pitch in degrees while biting, and the starting value of the throw curve.
    /// </summary>
    private float bodyThrowTilt = 9;
    private float bodyThrowTime = 0.4f;
    private float bodyThrowSpeed = 150;
    private float bodyThrowInwardVelocity = 20;
    private float maxTilt = 10;
    private float tiltSpeed = 10;
    /// <summary>
    /// Seconds TILTING may last before it falls back to TILTBACK.
    /// </summary>
    private float tiltTime = 15;
    private float tiltbackAngle = 40;
    private float tiltbackSpeed = 40;
    private float tiltbackRaise = 2;
    private float tiltbackRaiseSpeed = 2;

    //Values for handling the legs
    private float chasingT;
    private float throwT;
    /// <summary>
    /// Current random tilt target; a new one is picked once the body gets within 0.01 degrees of
    /// it.
    /// </summary>
    private Quaternion tiltRotation;
    private float tiltingT;
    /// <summary>
    /// Position where tilting ended; TILTBACK rises from it toward the center.
    /// </summary>
    private Vector3 tiltbackStartPosition;
    private float laseringT;
    private float shootingT;
    private int shotsFired;

    /// <summary>
    /// Player pose in body space, captured at the bite and reapplied each step of THROWING so the
    /// player moves rigidly with the body.
    /// </summary>
    private Vector3 relativePlayerPosition;
    private Quaternion relativePlayerRotation;


    private Vector3 bodyVelocity;
    /// <summary>
    /// Unit heading the body steers toward; it is projected onto the plane tangent to the sphere
    /// before it becomes a rotation.
    /// </summary>
    private Vector3 bodyForward;
    /// <summary>
    /// Per leg: where the toe stepped from, where it steps to, and in legT its phase within the
    /// step cycle.
    /// </summary>
    private Vector3[] prevTargetPos;
    private Vector3[] nextTargetPos;
    private float[] legT;
    private float introT;
    private float dyingT;

    private OktossState state;

    public enum OktossState
    {
        IDLE, INTRO, CHASING, BITING, UNBITING, THROWING, TILTING, TILTBACK, LASERING, SHOOTING, DYING
    }

    public OktossState GetState()
    {
        return this.state;
    }

    /// <summary>
    /// No code in this class sets INTRO, so leaving IDLE depends on a call here.
    /// </summary>
    public void SetState(OktossState newState)
    {
        this.state = newState;
    }

    // Use this for initialization
    void Start()
    {
        prevTargetPos = new Vector3[8];
        nextTargetPos = new Vector3[8];
        // Neighbouring legs on one side never share a phase, so they never step together; leg i
        // and leg i+4 share a phase.
        legT = new float[] { 0.75f, 0.25f, 0.5f, 0, 0.75f, 0.25f, 0.5f, 0 };
        for (int i = 0; i < 8; i++)
        {
            prevTargetPos[i] = IdealLegPos(i);
            nextTargetPos[i] = IdealLegPos(i);
        }
        bodyVelocity = Vector3.zero;
        bodyForward = body.forward;
        state = OktossState.IDLE;
        laserRenderer.enabled = false;
        laserRenderer.GetComponent<AudioSource>().enabled = false;
        topLight.enabled = false;
        frontLight.enabled = false;
        introT = 0;
    }

    /// <summary>
    /// Scales the direction from sphereCenter to pos to length sphereRadius, measured from
    /// sphereCenter.
    /// </summary>
    private Vector3 ToSphere(Vector3 pos) => (pos - sphereCenter).normalized * sphereRadius;
    /// <summary>
    /// Unit vector from pos toward sphereCenter; the body uses it as its up, so the body's up
    /// points at the center.
    /// </summary>
    private Vector3 Inward(Vector3 pos) => (sphereCenter - pos).normalized;

    /// <summary>
    /// Solves |start + t*dir - center| = radius for t, taking dir as unit length so the quadratic's
    /// leading term is 1, and takes the larger root, which lies ahead along dir from a start inside
    /// the sphere. Example: center at the origin, radius 10, start at the origin, dir (0,0,1) gives
    /// b = 0, c = -100, t = 10, result (0,0,10).
    /// </summary>
    private Vector3 EndOfRay(Vector3 start, Vector3 dir)
    {
        Vector3 diff = start - sphereCenter;
        float b = Vector3.Dot(diff, dir);
        float c = Vector3.Dot(diff, diff) - sphereRadius * sphereRadius;
        float discriminant = b * b - c;
        if (discriminant < 0)
        {
            return start; //can't sensibly hit the sphere
        }
        float t = -b + Mathf.Sqrt(discriminant);
        return start + t * dir;
    }

    /// <summary>
    /// Puts leg i on a circle of radius legRadius around the body in its right/forward plane, then
    /// pushes it along -body.up to the sphere. With legSepAngle 20, legs 0-3 sit at 150, 170, 190
    /// and 210 degrees (the -right side, front to back), and legs 4-7 at -30, -10, 10 and 30 (the
    /// +right side, back to front).
    /// </summary>
    private Vector3 IdealLegPos(int i)
    {
        //Produce an ideal base position at a tangent to the body
        float angle = Mathf.Deg2Rad * (180 - 1.5f * legSepAngle + i * legSepAngle);
        if (i >= 4)
        {
            angle = Mathf.Deg2Rad * (-1.5f * legSepAngle + (i - 4) * legSepAngle);
        }
        Vector3 pos = body.position + legRadius * body.right * Mathf.Cos(angle) + legRadius * body.forward * Mathf.Sin(angle);
        //Extrapolate it to a position on the sphere
        pos = EndOfRay(pos, -body.up);
        return pos;
    }

    /// <summary>
    /// The body is updated before the legs, which read the body's transform to place hips and feet.
    /// </summary>
    void FixedUpdate()
    {
        UpdateBodyPosition();
        UpdateLegPositions();
    }

    private void UpdateBodyPosition()
    {
        Rigidbody bodyRigidbody = body.GetComponent<Rigidbody>();
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // With no player, the chase point is 100 units ahead of the body, so the body keeps
        // walking forward.
        Vector3 posToChase = bodyRigidbody.position + bodyRigidbody.transform.forward * 100;
        if (players.Length > 0)
        {
            posToChase = players[0].transform.position;
        }
        switch (state)
        {
            case OktossState.IDLE:
                {
                    // Only holds the body bodyHeight toward the center from the sphere surface,
                    // keeping its placed facing.
                    Vector3 newPosition = ToSphere(bodyRigidbody.position) + Inward(bodyRigidbody.position) * bodyHeight;
                    bodyRigidbody.MovePosition(newPosition);
                    break;
                }
            case OktossState.INTRO:
                introT += Time.deltaTime;
                // Edge test that is true only on the step where introT first passes 2 s, so the
                // lights and the sound fire once.
                if (introT > 2 && (introT - Time.deltaTime) <= 2)
                {
                    topLight.enabled = true;
                    frontLight.enabled = true;
                    frontLight.GetComponent<AudioSource>().Play();
                }
                // Two seconds after the lights come on, the chase begins.
                if (introT > 4)
                {
                    state = OktossState.CHASING;
                }
                break;
            case OktossState.DYING:
                {
                    dyingT += Time.deltaTime;
                    // Damping of about bodyDamping per second: at 10 m/s with dt 0.02 the speed
                    // drops to 9.6. MoveTowards from zero then caps the speed at bodyMaxSpeed
                    // without changing its direction.
                    bodyVelocity -= bodyVelocity * bodyDamping * Time.deltaTime;
                    bodyVelocity = Vector3.MoveTowards(Vector3.zero, bodyVelocity, bodyMaxSpeed);
                    Vector3 newPosition = bodyRigidbody.position + bodyVelocity * Time.deltaTime;
                    // Keeps the body bodyHeight from the surface toward sphereCenter.
                    newPosition = ToSphere(newPosition) + Inward(newPosition) * bodyHeight;
                    bodyRigidbody.MovePosition(newPosition);
                    //Calculate a direction which turns in a circle
                    bodyForward = Quaternion.AngleAxis(40 * Time.deltaTime * dyingT, Inward(newPosition)) * bodyForward;
                    bodyForward = bodyForward.normalized;
                    //Rotate to match the movement direction, and then tilt as it spins
                    Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(bodyForward, Inward(newPosition)), Inward(newPosition));
                    // Leans the body into its motion, taking pitch from forward speed and roll
                    // from sideways speed, each times bodyTilt: 20 m/s forward gives 10 degrees of
                    // pitch.
                    float x = Vector3.Dot(bodyVelocity, rotation * Vector3.forward) * bodyTilt;
                    float z = Vector3.Dot(bodyVelocity, rotation * -Vector3.right) * bodyTilt;
                    bodyRigidbody.MoveRotation(rotation * Quaternion.Euler(x, 0, z));
                    if (dyingT > 5)
                    {
                        // Ions spawn only when the stored boss ion count is 0, and the count is
                        // then set to 150, so a later death with a nonzero count spawns none.
                        if (BossFlagSaving.GetBossIons() == 0)
                        {
                            BossFlagSaving.SetBossIons(150);
                            for (int i = 0; i < 6; i++)
                            {
                                // Six cells stacked along world up from -3.6 to 2.4 in steps of
                                // 1.2.
                                GameObject ion = Instantiate(ionPrefab, bodyRigidbody.position + Vector3.up * (i * 1.2f - 3.6f), bodyRigidbody.rotation);
                                ion.GetComponentInChildren<IonCell>().notInSaveFile = true;
                            }
                        }
                        Instantiate(pcPrefab, bodyRigidbody.position + Vector3.up * 3.6f, bodyRigidbody.rotation);
                        body.GetComponent<AudioSource>().PlayOneShot(dieClip);
                        Instantiate(explosion, bodyRigidbody.position, bodyRigidbody.rotation);
                        DummyEnemySaver.Create(identifier);
                        Destroy(gameObject); //Bye bye
                        enabled = false; //Destroy waits for the frame's end: no more physics steps before it
                    }
                    break;
                }
            case OktossState.CHASING:
                {
                    // Seconds spent chasing. Only the end of SHOOTING resets it, so time from
                    // earlier chase phases carries over across bites and throws.
                    chasingT += Time.deltaTime;
                    //Determine the point the body is going to move towards
                    Vector3 targetPos = posToChase;
                    // Skipped when the player sits at the body position, where normalizing would
                    // give no direction.
                    if ((posToChase - bodyRigidbody.position).magnitude > 0.001f)
                    {
                        // Aims at the point bodyForwardSeparation short of the player on the line
                        // from the body: with the player 30 m away, the target is 15.3 m away.
                        targetPos = targetPos - (posToChase - bodyRigidbody.position).normalized * bodyForwardSeparation;
                    }
                    //Move and rotate towards that point
                    bodyVelocity += bodyAcceleration * Time.deltaTime * Vector3.MoveTowards(Vector3.zero, (targetPos - bodyRigidbody.position), 1);
                    // The pull above is clamped to length 1, so it fades inside the last unit of
                    // distance. Against damping of 2 per second, full pull gives a steady speed of
                    // 40/2 = 20, equal to bodyMaxSpeed.
                    bodyVelocity -= bodyVelocity * bodyDamping * Time.deltaTime;
                    bodyVelocity = Vector3.MoveTowards(Vector3.zero, bodyVelocity, bodyMaxSpeed);
                    Vector3 newPosition = bodyRigidbody.position + bodyVelocity * Time.deltaTime;
                    newPosition = ToSphere(newPosition) + Inward(newPosition) * bodyHeight;
                    bodyRigidbody.MovePosition(newPosition);
                    // Moves the heading vector straight toward the player direction by
                    // bodyTurnSpeed per second and then renormalizes; this is not an angular rate.
                    bodyForward = Vector3.MoveTowards(bodyForward, (posToChase - bodyRigidbody.position).normalized, Time.deltaTime * bodyTurnSpeed);
                    bodyForward = bodyForward.normalized;
                    Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(bodyForward, Inward(newPosition)), Inward(newPosition));
                    float x = Vector3.Dot(bodyVelocity, rotation * Vector3.forward) * bodyTilt;
                    float z = Vector3.Dot(bodyVelocity, rotation * -Vector3.right) * bodyTilt;
                    bodyRigidbody.MoveRotation(rotation * Quaternion.Euler(x, 0, z));
                    // A bite starts only once the body has settled: within 0.05 of the target,
                    // slower than 1, and with its heading within 0.01 of the player direction.
                    if ((targetPos - bodyRigidbody.position).magnitude < 0.05f && bodyVelocity.magnitude < 1 && (bodyForward - (posToChase - bodyRigidbody.position).normalized).magnitude < 0.01f)
                    {
                        state = OktossState.BITING;
                    }
                    // Checked after the bite test, so at 30 s lasering overrides a bite chosen in
                    // the same step.
                    if(chasingT > 30)
                    {
                        state = OktossState.LASERING;
                        laserRenderer.enabled = true;
                        laserRenderer.GetComponent<AudioSource>().enabled = true;
                        laseringT = 0;
                    }
                    break;
                }
            // Lasts ten seconds: the body chases for the first 5 s, then only coasts while the
            // laser flashes and the alarm sounds, and then SHOOTING starts.
            case OktossState.LASERING:
                {
                    Vector3 targetPos = posToChase;
                    laseringT += Time.deltaTime;
                    if ((posToChase - bodyRigidbody.position).magnitude > 0.001f)
                    {
                        targetPos = targetPos - (posToChase - bodyRigidbody.position).normalized * bodyForwardSeparation;
                    }

                    //Move towards the target, but only for the first half of the time spent lasering
                    if(laseringT < 5)
                    {
                        bodyVelocity += bodyAcceleration * Time.deltaTime * Vector3.MoveTowards(Vector3.zero, (targetPos - bodyRigidbody.position), 1);
                    }
                    bodyVelocity -= bodyVelocity * bodyDamping * Time.deltaTime;
                    bodyVelocity = Vector3.MoveTowards(Vector3.zero, bodyVelocity, bodyMaxSpeed);
                    Vector3 newPosition = bodyRigidbody.position + bodyVelocity * Time.deltaTime;
                    newPosition = ToSphere(newPosition) + Inward(newPosition) * bodyHeight;
                    bodyRigidbody.MovePosition(newPosition);
                    bodyForward = Vector3.MoveTowards(bodyForward, (posToChase - bodyRigidbody.position).normalized, Time.deltaTime * bodyTurnSpeed);
                    bodyForward = bodyForward.normalized;
                    Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(bodyForward, Inward(newPosition)), Inward(newPosition));
                    float x = Vector3.Dot(bodyVelocity, rotation * Vector3.forward) * bodyTilt;
                    float z = Vector3.Dot(bodyVelocity, rotation * -Vector3.right) * bodyTilt;
                    bodyRigidbody.MoveRotation(rotation * Quaternion.Euler(x, 0, z));

                    //Update the laser
                    Quaternion currentLaserRotation = laser.parent.rotation;
                    // The aim is the parent rotation turned so local up points at the player,
                    // capped at 60 degrees from the parent. The cap is not scaled by time, so each
                    // step the laser snaps straight to its aim within that cone.
                    Quaternion targetLaserRotation =
                        Quaternion.FromToRotation(currentLaserRotation * Vector3.up, posToChase - laser.position) * currentLaserRotation;
                    laser.rotation = Quaternion.RotateTowards(currentLaserRotation, targetLaserRotation, 60);

                    //Flash red when in the second 5 seconds
                    if(laseringT >= 5 && (laseringT % 1) < 0.5f)
                    {
                        // laseringT % 1 < 0.5 picks the first half of each second, giving a red
                        // flash once per second after 5 s.
                        laserRenderer.material = red;
                    }
                    else
                    {
                        laserRenderer.material = yellow;
                    }
                    //Alarm sound effect
                    if(laseringT >= 5 && laseringT < 10 && (laseringT % 1) < 0.5f && ((laseringT - Time.deltaTime) % 1) >= 0.5f)
                    {
                        // Fires when the fractional part wraps from 0.5 or more to below 0.5, that
                        // is as laseringT crosses a whole second: at 5, 6, 7, 8 and 9 s.
                        alarmSource.Play();
                    }
                    
                    
                    if(laseringT >= 10)
                    {
                        state = OktossState.SHOOTING;
                        shootingT = 0;
                        shotsFired = 0;
                        laserRenderer.enabled = false;
                        laserRenderer.GetComponent<AudioSource>().enabled = false;
                    }
                    break;
                }
            // The body holds its position and only turns in place. Its tilt uses the bodyVelocity
            // left over from the previous state, which this state does not update.
            case OktossState.SHOOTING:
                {
                    shootingT += Time.deltaTime;
                    Vector3 targetPos = bodyRigidbody.position;
                    bodyForward = Vector3.MoveTowards(bodyForward, (posToChase - bodyRigidbody.position).normalized, Time.deltaTime * bodyTurnSpeed);
                    bodyForward = bodyForward.normalized;
                    Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(bodyForward, Inward(targetPos)), Inward(targetPos));
                    float x = Vector3.Dot(bodyVelocity, rotation * Vector3.forward) * bodyTilt;
                    float z = Vector3.Dot(bodyVelocity, rotation * -Vector3.right) * bodyTilt;
                    bodyRigidbody.MoveRotation(rotation * Quaternion.Euler(x, 0, z));

                    //Update the laser
                    Quaternion currentLaserRotation = laser.parent.rotation;
                    Quaternion targetLaserRotation =
                        Quaternion.FromToRotation(currentLaserRotation * Vector3.up, posToChase - laser.position) * currentLaserRotation;
                    laser.rotation = Quaternion.RotateTowards(currentLaserRotation, targetLaserRotation, 60);

                    // One bullet every 0.1 s, five in all. The timer restarts at each shot, so the
                    // first comes 0.1 s in.
                    if (shootingT >= 0.1f && shotsFired < 5)
                    {
                        GameObject bullet = Instantiate(bulletPrefab);
                        // Spawned 1.5 units along the aim and sent along laser.up at 30 units per
                        // second.
                        bullet.transform.position = laser.position + laser.up * 1.5f;
                        bullet.transform.rotation = Quaternion.LookRotation(laser.up);
                        bullet.GetComponent<Rigidbody>().velocity = laser.up * 30;
                        shootingT = 0;
                        laser.GetComponent<AudioSource>().Play();
                        shotsFired += 1;
                    }
                    // Three seconds after the fifth shot the boss returns to CHASING with a fresh
                    // 30 s chase timer.
                    if (shotsFired >= 5 && shootingT > 3)
                    {
                        state = OktossState.CHASING;
                        chasingT = 0;
                    }
                    break;
                }
                
                
            case OktossState.BITING:
                {
                    //Move the head, and then the pincers
                    Vector3 targetPos = posToChase;
                    if ((posToChase - bodyRigidbody.position).magnitude > 0.001f)
                    {
                        targetPos = targetPos - (posToChase - bodyRigidbody.position).normalized * bodyForwardSeparation;
                    }
                    // Faces the player in the tangent plane, pitched forward by bodyThrowTilt. The
                    // body turns at up to bodyBiteTurnSpeed per second while the pincers close at
                    // bodyBiteSpeed.
                    Quaternion rotation = Quaternion.LookRotation(
                        Vector3.ProjectOnPlane((posToChase - bodyRigidbody.position).normalized, Inward(bodyRigidbody.position)),
                        Inward(bodyRigidbody.position)) * Quaternion.Euler(bodyThrowTilt, 0, 0);
                    bodyRigidbody.MoveRotation(Quaternion.RotateTowards(bodyRigidbody.rotation, rotation, bodyBiteTurnSpeed * Time.deltaTime));
                    leftPincer.localRotation = Quaternion.RotateTowards(leftPincer.localRotation, Quaternion.Euler(0, 0, 0), bodyBiteSpeed * Time.deltaTime);
                    rightPincer.localRotation = Quaternion.RotateTowards(rightPincer.localRotation, Quaternion.Euler(0, 180, 0), bodyBiteSpeed * Time.deltaTime);
                    //Now they have been bitten
                    if (Quaternion.Angle(leftPincer.localRotation, Quaternion.Euler(0, 0, 0)) < 0.01f)
                    {
                        // Runs once per bite, because this branch always changes state.
                        leftPincer.GetComponent<AudioSource>().Play();
                        // If the body has drifted more than 0.1 from its bite spot, the bite
                        // misses and the jaws reopen; return ends the step before the player is
                        // grabbed.
                        if ((targetPos - bodyRigidbody.position).magnitude > 0.1f)
                        {
                            state = OktossState.UNBITING;
                            return;
                        }
                        Rigidbody playerRigidbody = players[0].GetComponent<Rigidbody>();
                        // The player's pose is saved relative to the body so THROWING can carry
                        // the player with it.
                        relativePlayerPosition = body.InverseTransformPoint(playerRigidbody.position);
                        relativePlayerRotation = Quaternion.Inverse(body.rotation) * playerRigidbody.rotation;
                        throwT = 0;
                        state = OktossState.THROWING;
                        rightPincer.GetComponent<AudioSource>().Play();
                        // Shows only the current level's object; once level is past the end of the
                        // array, none is active.
                        for(int i = 0; i < levels.Length; i++)
                        {
                            levels[i].level.SetActive(i == level);
                        }
                    }
                    break;
                }
            case OktossState.UNBITING:
                {
                    //Move the head, and then the pincers
                    Quaternion rotation = Quaternion.LookRotation(
                        Vector3.ProjectOnPlane((posToChase - bodyRigidbody.position).normalized, Inward(bodyRigidbody.position)),
                        Inward(bodyRigidbody.position));
                    // Levels the body and reopens the pincers to 60 degrees. CHASING resumes once
                    // the body rotation is within 0.01 degrees of this pose.
                    bodyRigidbody.MoveRotation(Quaternion.RotateTowards(bodyRigidbody.rotation, rotation, bodyBiteTurnSpeed * Time.deltaTime));
                    leftPincer.localRotation = Quaternion.RotateTowards(leftPincer.localRotation, Quaternion.Euler(0, 0, 60), bodyBiteSpeed * Time.deltaTime);
                    rightPincer.localRotation = Quaternion.RotateTowards(rightPincer.localRotation, Quaternion.Euler(0, 180, 60), bodyBiteSpeed * Time.deltaTime);
                    if (Quaternion.Angle(bodyRigidbody.rotation, rotation) < 0.01f)
                    {
                        state = OktossState.CHASING;
                    }
                    break;
                }
            case OktossState.THROWING:
                {
                    Rigidbody playerRigidbody = players[0].GetComponent<Rigidbody>();
                    // For the first 1 + bodyThrowTime = 1.4 s the player is pinned to the body
                    // pose each step with its velocities zeroed; after that the pincers reopen.
                    if(throwT < 1 + bodyThrowTime)
                    {
                        playerRigidbody.position = body.TransformPoint(relativePlayerPosition);
                        playerRigidbody.rotation = body.rotation * relativePlayerRotation;
                        playerRigidbody.velocity = Vector3.zero;
                        playerRigidbody.angularVelocity = Vector3.zero;
                    }
                    else
                    {
                        //Starting opening the pincer back up
                        leftPincer.localRotation = Quaternion.RotateTowards(leftPincer.localRotation, Quaternion.Euler(0, 0, 60), bodyBiteSpeed * Time.deltaTime);
                        rightPincer.localRotation = Quaternion.RotateTowards(rightPincer.localRotation, Quaternion.Euler(0, 180, 60), bodyBiteSpeed * Time.deltaTime);
                    }
                    throwT += Time.deltaTime;
                    // Pitch comes from CubeInterpolation.Curve sampled at throwT; with the default
                    // bodyThrowTime, the first components of the keys run 0, 1, 1.4, 1.8 and 2.
                    float angle = CubeInterpolation.Curve(new Vector3[] {
                        new Vector3(0, bodyThrowTilt, 0),
                        new Vector3(1, 0, 0),
                        new Vector3(1 + bodyThrowTime, 0, -bodyThrowSpeed),
                        new Vector3(1 + 2*bodyThrowTime, 0, 0),
                        new Vector3(2, 0, 0),
                    }, throwT);
                    Vector3 forwardDir = (posToChase - bodyRigidbody.position).normalized;
                    Quaternion targetRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(forwardDir, Inward(bodyRigidbody.position)), Inward(bodyRigidbody.position)) * Quaternion.Euler(angle, 0, 0);
                    bodyRigidbody.MoveRotation(targetRotation);
                    // Edge test that fires once, on the step throwT crosses 1.4 s, which is also
                    // when pinning stops.
                    if (throwT >= 1 + bodyThrowTime && (throwT - Time.deltaTime) < 1 + bodyThrowTime)
                    {
                        // Launches the player toward the center at bodyThrowSpeed converted from
                        // degrees to radians times bodyForwardSeparation. That is the speed of a
                        // point 14.7 m from a pivot turning at 150 deg/s, about 38.5 m/s. It adds
                        // 20 m/s opposite forwardDir, back toward the body.
                        playerRigidbody.velocity = Inward(bodyRigidbody.position) * bodyThrowSpeed * Mathf.Deg2Rad * bodyForwardSeparation - bodyThrowInwardVelocity * forwardDir;
                    }
                    // Seeding tiltRotation with the current rotation makes TILTING pick a random
                    // tilt on its first step.
                    if(throwT > 2)
                    {
                        state = OktossState.TILTING;
                        tiltingT = 0;
                        tiltRotation = bodyRigidbody.rotation;
                    }
                    break;
                }
            case OktossState.TILTING:
                {
                    if(Quaternion.Angle(bodyRigidbody.rotation, tiltRotation) < 0.01f)
                    {
                        //Pick a new random amount to tilt by
                        Quaternion currentAngle = Quaternion.LookRotation(Vector3.ProjectOnPlane(body.forward, Inward(bodyRigidbody.position)), Inward(bodyRigidbody.position));
                        // Up to maxTilt (10) degrees of pitch and roll either way around the level
                        // pose.
                        tiltRotation = currentAngle *
                            Quaternion.Euler(Random.Range(-maxTilt, maxTilt), 0, Random.Range(-maxTilt, maxTilt));
                    }
                    bodyRigidbody.MoveRotation(Quaternion.RotateTowards(bodyRigidbody.rotation, tiltRotation, tiltSpeed*Time.deltaTime));
                    tiltingT += Time.deltaTime;
                    // Later checks overwrite earlier ones in the same step: pressed buttons win
                    // over landing, which wins over the timeout.
                    if(tiltingT > tiltTime)
                    {
                        state = OktossState.TILTBACK;
                        tiltbackStartPosition = bodyRigidbody.position;
                    }
                    // The player within 0.5 of the sphere surface counts as landed, so the chase
                    // resumes without the level advancing.
                    if(Vector3.Distance(ToSphere(posToChase), posToChase) < 0.5f)
                    {
                        state = OktossState.CHASING;
                    }
                    bool ready = true;
                    // An empty buttons array leaves ready true, which passes the level at once.
                    foreach(OktossButton button in levels[level].buttons)
                    {
                        if (!button.IsPressed())
                        {
                            ready = false;
                        }
                    }
                    if (ready)
                    {
                        body.GetComponent<AudioSource>().Play();
                        // Counts the passed level; TILTBACK compares this count with 3.
                        level++;
                        state = OktossState.TILTBACK;
                        tiltbackStartPosition = bodyRigidbody.position;
                    }
                    break;
                }
            case OktossState.TILTBACK:
                {
                    // Rocks back tiltbackAngle (40) degrees from the level pose at 40 deg/s while
                    // rising 2 units toward the center from where tilting ended, at 2 units/s.
                    Quaternion backDir = Quaternion.LookRotation(Vector3.ProjectOnPlane(body.forward, Inward(bodyRigidbody.position)), Inward(bodyRigidbody.position))
                        * Quaternion.Euler(-tiltbackAngle, 0, 0);
                    bodyRigidbody.MoveRotation(Quaternion.RotateTowards(bodyRigidbody.rotation, backDir, tiltbackSpeed*Time.deltaTime));
                    Vector3 target = tiltbackStartPosition + Inward(bodyRigidbody.position) * tiltbackRaise;
                    bodyRigidbody.MovePosition(Vector3.MoveTowards(bodyRigidbody.position, target, tiltbackRaiseSpeed*Time.deltaTime));
                    // TILTBACK holds until the player lands on the surface.
                    if (Vector3.Distance(ToSphere(posToChase), posToChase) < 0.5f)
                    {
                        if(level >= 3)
                        {
                            state = OktossState.DYING;
                            dyingT = 0;
                            // Marker placed 10 units along body.forward, 10 along
                            // -Cross(body.forward, inward) and 10 toward the center, then turned
                            // to look back at the body.
                            dcMarker.position = body.position + body.forward * 10 - Vector3.Cross(body.forward, Inward(bodyRigidbody.position)) * 10
                                + Inward(bodyRigidbody.position) * 10;
                            dcMarker.rotation = Quaternion.LookRotation(bodyRigidbody.position - dcMarker.position, Inward(bodyRigidbody.position));
                            deathCutscene.StartCutscene();
                        }
                        else
                        {
                            // With fewer than 3 levels passed, another laser round starts.
                            state = OktossState.LASERING;
                            laserRenderer.enabled = true;
                            laserRenderer.GetComponent<AudioSource>().enabled = true;
                            laseringT = 0;
                        }
                    }
                    break;
                }
        }
    }

    private void UpdateLegPositions()
    {
        for (int i = 0; i < 8; i++)
        {
            // legSpeed 3 gives three step cycles per second.
            legT[i] += Time.deltaTime * legSpeed;
            // Wraps the phase and starts a new step for each completed cycle. The loop is capped
            // at 10 wraps so a large deltaTime cannot run long, and the sound plays only on the
            // first wrap.
            for (int j = 0; legT[i] > 1 && j < 10; j++)
            {
                if (j == 0)
                {
                    AudioSource audioSource = lowerLegs[i].GetComponent<AudioSource>();
                    // Volume comes from the step just finished: 1 m or less is silent, 1.5 m gives
                    // 0.5, and 2 m or more is full.
                    audioSource.volume = Mathf.Clamp01(Vector3.Distance(prevTargetPos[i], nextTargetPos[i]) - 1);
                    audioSource.Play();
                }
                legT[i] -= 1;
                prevTargetPos[i] = nextTargetPos[i];
                nextTargetPos[i] = IdealLegPos(i);
            }
            // The toe moves during the first half of the cycle (f reaches 1 at legT 0.5) and stays
            // planted for the second half.
            float f = Mathf.Clamp01(legT[i] * 2);
            // A straight blend plus a parabolic lift along body.up that peaks at f = 0.5 at the
            // step length, so a 2 m step lifts 2 m.
            Vector3 toePos = prevTargetPos[i] * (1 - f) + nextTargetPos[i] * f + body.up * (f - f * f) * 4 * Vector3.Distance(prevTargetPos[i], nextTargetPos[i]);
            // Hips for legs 0-3 sit on the -right side at forward offsets 4.5, 1.5, -1.5 and -4.5,
            // and for legs 4-7 on the +right side from -4.5 to 4.5, in the same order as
            // IdealLegPos.
            Vector3 basePoint = body.position - body.right * 4f + body.up * 1 + body.forward * (4.5f - 3f * i);
            if (i >= 4)
            {
                basePoint = body.position + body.right * 4f + body.up * 1 + body.forward * (-4.5f + 3f * (i - 4));
            }
            float d = Vector3.Distance(basePoint, toePos);
            // Each segment is treated as legLength long, so the knee sits h from the hip-toe
            // midpoint: d = 12 gives h = sqrt(100 - 36) = 8.
            float h = Mathf.Sqrt(legLength * legLength - d * d / 4f);
            //Some 3d geometry to make the joints produce a nice arc
            Vector3 baseForWard = (basePoint - toePos);
            // The double cross product leaves body.up with its part along the hip-toe line
            // removed, so the knees bend toward body.up.
            Vector3 joint = Vector3.Cross(baseForWard, Vector3.Cross(body.up, baseForWard)).normalized;
            Vector3 jointPos = (basePoint + toePos) / 2 + joint * h;
            upperLegs[i].GetComponent<Rigidbody>().MovePosition(basePoint);
            // The upper segment sits at the hip aimed at the knee, and the lower one at the knee
            // aimed at the toe.
            upperLegs[i].GetComponent<Rigidbody>().MoveRotation(Quaternion.LookRotation(jointPos - basePoint, body.up));
            lowerLegs[i].GetComponent<Rigidbody>().MovePosition(jointPos);
            lowerLegs[i].GetComponent<Rigidbody>().MoveRotation(Quaternion.LookRotation(toePos - jointPos, body.up));
        }
    }

    /// <summary>
    /// Returns the boss to a fixed start pose, IDLE, level 0 and all buttons raised. Leg phases and
    /// the timers other than introT keep their values.
    /// </summary>
    public void ResetEverything()
    {
        Rigidbody bodyRigidbody = body.GetComponent<Rigidbody>();
        bodyRigidbody.MovePosition(new Vector3(0, 0, 78));
        bodyRigidbody.MoveRotation(Quaternion.Euler(90, 0, 180));
        // Writing the transform as well makes the new pose visible at once to the IdealLegPos
        // calls below.
        body.position = new Vector3(0, 0, 78);
        body.rotation = Quaternion.Euler(90, 0, 180);
        for (int i = 0; i < 8; i++)
        {
            prevTargetPos[i] = IdealLegPos(i);
            nextTargetPos[i] = IdealLegPos(i);
        }
        bodyVelocity = Vector3.zero;
        bodyForward = body.forward;
        state = OktossState.IDLE;
        laserRenderer.enabled = false;
        laserRenderer.GetComponent<AudioSource>().enabled = false;
        topLight.enabled = false;
        frontLight.enabled = false;
        introT = 0;
        level = 0;
        foreach(OktossLevel specificLevel in this.levels)
        {
            foreach(OktossButton button in specificLevel.buttons)
            {
                button.SetPressed(false);
            }
        }
    }

    //=========================
    //Stuff for save management
    //=========================

    public override string Save()
    {
        // Stores only whether the boss is dying, as "True" or "False".
        return (state == OktossState.DYING).ToString();
    }

    public override void Load(string saveData)
    {
        bool.Parse(saveData);
    }

    /// <summary>
    /// Serializable so Unity's serializer shows and stores the levels array.
    /// </summary>
    [System.Serializable]
    public class OktossLevel
    {
        /// <summary>
        /// The object shown while this level is current, switched at each successful bite.
        /// </summary>
        public GameObject level;
        public OktossButton[] buttons;
    }
}
