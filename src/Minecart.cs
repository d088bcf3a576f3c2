/*
 * Moves a cart along Dreamteck splines with speed driven by height changes and friction. It
 * carries the marble when the marble sits inside, tilts from player input, and jumps on blast. At
 * a spline end it either picks a connected spline by tilt, stops, launches the marble, or, on boss
 * tracks, switches to a physics mode in which the cart follows the marble. It registers with the
 * first MarbleControl found for blast and respawn callbacks. GetPercentage, GetTilt, GetJumpHeight
 * and HasMarble expose this state to the triggers and buttons.
 */
using UnityEngine;
using Dreamteck.Splines;

public class Minecart : MonoBehaviour, HasOnBlast, HasOnRespawn
{
    private Rigidbody rb;
    private AudioSource rollSource;
    public AudioSource oneShotSource;
    public AudioClip hammerSound;
    public AudioClip jumpSound;
    private SplineSample sample;
    private float gravityStrength = 20.0f;
    private double splinePercent;
    private float speed;
    private bool isMoving;
    private float friction = 0.1f;
    private bool hasMarble;

    public SplineComputer spline;
    private bool isPhysics;
    private bool registered;
    private SplineComputer initialSpline;
    private int trackIndex;
    /// <summary>
    /// Sideways offset from the spline along sample.right; it equals trackIndex times
    /// bmt.trackOffset.
    /// </summary>
    private float splineOffset;
    public Transform cartBase;
    private float moveTimer;
    private float tilt;
    /// <summary>
    /// Runs from 1 down to 0 during a jump; any nonzero value blocks another jump.
    /// </summary>
    private float jumpT;
    private Vector3 jumpPreviousPos;
    private BossMinecartTrack bmt;
    public bool isRespawning;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rollSource = GetComponent<AudioSource>();

        initialSpline = spline;
        sample = new SplineSample();
        splinePercent = 0.0;
        spline.Evaluate(splinePercent, sample);
        speed = 0.0f;
        isMoving = false;
    }

    // Update is called once per frame
    void Update()
    {
        MinecartTrackContinuity continuity = null;
        if (spline != null)
        {
            continuity = spline.GetComponent<MinecartTrackContinuity>();
        }
        // Rolling is silent in physics mode, when stopped, on invisible tracks and in mid-jump.
        // Otherwise volume reaches full at speed 3 and pitch is speed/10.
        if (isPhysics || !isMoving || (continuity != null && continuity.isInvisible) || jumpT > 0.0f)
        {
            rollSource.volume = 0.0f;
            rollSource.pitch = 0.0f;
        }
        else
        {
            rollSource.volume = Mathf.Clamp01(Mathf.Abs(speed) / 3.0f);
            rollSource.pitch = Mathf.Abs(speed) / 10.0f;
        }

        // Fetched again every frame from the current spline; it is null on tracks without a
        // BossMinecartTrack.
        bmt = spline.GetComponent<BossMinecartTrack>();

        // Registration is retried every frame until a MarbleControl exists.
        if (!registered)
        {
            MarbleControl mc = FindObjectOfType<MarbleControl>();
            if (mc != null)
            {
                mc.RegisterRespawn(this);
                mc.RegisterBlast(this);

                registered = true;
            }
        }

        // Physics mode: the cart base sits 1.21 below the marble along its own up axis. With the
        // glider in use, the rotation eases toward the marble's rotation plus a fixed offset, and
        // Pow(0.01, dt) leaves 1% of the gap after one second.
        if (isPhysics)
        {
            MarbleCamera mcamera = Camera.main.GetComponent<MarbleCamera>();
            Rigidbody mrb = mcamera.marble.GetComponent<Rigidbody>();
            Vector3 localMrb = transform.InverseTransformPoint(mrb.position);
            hasMarble = true;
            mcamera.MoveBack();
            cartBase.position = mrb.transform.position - cartBase.transform.up * 1.21f;
            rb.MovePosition(cartBase.position);

            if (mcamera.marble.IsUsingGlider())
            {
                cartBase.rotation = Quaternion.Slerp(mrb.transform.rotation * Quaternion.Euler(0.0f, 90.0f, -90.0f),
                    cartBase.rotation, Mathf.Pow(0.01f, Time.deltaTime));
                rb.MoveRotation(cartBase.rotation);
            }

            // The early return skips spline travel, tilt and the jump in physics mode.
            return;
        }

        if (isMoving)
        {
            Vector3 oldSplineOffsetPosition = sample.position + sample.right * splineOffset;

            // Travel advances by |speed|*dt of distance along the spline, in the direction given
            // by the sign of speed.
            splinePercent = spline.Travel(splinePercent, Mathf.Abs(speed) * Time.deltaTime, speed > 0.0f ? Spline.Direction.Forward : Spline.Direction.Backward);
            spline.Evaluate(splinePercent, sample);
            if (splinePercent == 1.0 && speed > 0.0f)
            {
                MinecartTrackContinuity continuityV = spline.GetComponent<MinecartTrackContinuity>();
                if (continuityV != null && continuityV.nextSplines.Length > 0)
                {
                    // Tilt in (-1,1) picks a branch. With 3 branches: tilt -0.5 gives
                    // floor(0.75)=0, tilt 0 gives 1, tilt 0.9 gives floor(2.85)=2. The ±0.99 clamp
                    // on target keeps the index below Length.
                    int choice = Mathf.FloorToInt((tilt + 1.0f) * 0.5f * continuityV.nextSplines.Length);
                    spline = continuityV.nextSplines[choice];
                    splinePercent = 0.0;

                    if (continuityV.resetSpeedNext)
                    {
                        speed = 0.1f;
                    }
                    if (continuityV.nextCutsceneStart != null)
                    {
                        continuityV.nextCutsceneStart.StartCutscene();
                    }
                }
                else
                {
                    // At the end of a boss track the cart enters physics mode, the marble keeps
                    // the cart's velocity, and the colliders move to layer 11.
                    if (bmt != null)
                    {
                        isPhysics = true;
                        Camera.main.GetComponent<MarbleCamera>().marble.GetComponent<Rigidbody>().velocity = sample.forward * speed;
                        SetLayer(11);
                        return;
                    }
                    speed = 0.0f;
                    isMoving = false;
                }
            }
            else if (splinePercent == 0.0 && speed < 0.0f)
            {
                MinecartTrackContinuity continuityV = spline.GetComponent<MinecartTrackContinuity>();
                if (continuityV != null && continuityV.previousSplines.Length > 0)
                {
                    int choice = Mathf.FloorToInt((tilt + 1.0f) * 0.5f * continuityV.previousSplines.Length);
                    spline = continuityV.previousSplines[choice];
                    splinePercent = 1.0;
                }
                else if (continuityV != null && continuityV.flyAwayOnReverse)
                {
                    OnRespawn();
                    Rigidbody mrb = Camera.main.GetComponent<MarbleCamera>().marble.GetComponent<Rigidbody>();
                    Vector3 marblePos = mrb.position;
                    Vector3 shootToward = new Vector3(835.0f, -404.0f, -248.0f);

                    float d = Vector3.ProjectOnPlane(shootToward - marblePos, Vector3.up).magnitude;
                    float h = shootToward.y - marblePos.y;
                    // This gives a speed squared of 20d²/(d-2h). Example: d=100, h=0 gives 2000, a
                    // speed of about 44.7. If h reaches d/2 the value under Sqrt turns negative.
                    float angleFactor = (2.0f * h - d) / (2.0f * d * d);
                    float vel = Mathf.Sqrt(-10.0f / angleFactor);

                    Vector3 direction = Vector3.ProjectOnPlane(shootToward - marblePos, Vector3.up).normalized;
                    mrb.velocity = (direction + 0.5f * Vector3.up) * vel;
                }
                else
                {
                    speed = 0.0f;
                    isMoving = false;
                }
            }
            else
            {
                // Energy balance: the height lost times gravityStrength is added to speed²/2.
                // Example: speed 2 (kin 2) climbing 0.15 gives 2-3=-1, clamped to -0.001, so the
                // cart reverses at about 0.045.
                float velToHeight = gravityStrength * (oldSplineOffsetPosition.y -
                    (sample.position + sample.right * splineOffset).y);
                float kin = 0.5f * speed * speed;
                kin += velToHeight;
                if (kin <= 0.0f)
                {
                    kin = -0.001f;
                }
                speed = Mathf.Sqrt(2.0f * Mathf.Abs(kin)) * Mathf.Sign(speed) * Mathf.Sign(kin);

                speed -= Time.deltaTime * friction * Mathf.Sign(speed);

                if (bmt != null)
                {
                    // On boss tracks speed is fixed, overriding the energy and friction result.
                    speed = bmt.constantSpeed;
                }
            }
        }
        else
        {
            // moveTimer measures time standing still; SetSpeed resets it, and MinecartTrigger
            // requires 2 seconds of it.
            moveTimer += Time.deltaTime;
            hasMarble = false;
        }

        float target = 0.0f;

        if (isMoving)
        {
            MarbleCamera mcamera = Camera.main.GetComponent<MarbleCamera>();
            Rigidbody mrb = mcamera.marble.GetComponent<Rigidbody>();
            Vector3 localMrb = transform.InverseTransformPoint(mrb.position);
            // The marble is captured inside the box x±1, z±1.5, y 1 to 2.5 in local space, or kept
            // if already held, since && binds before ||.
            if (localMrb.x > -1.0f && localMrb.x < 1.0f && localMrb.z > -1.5f && localMrb.z < 1.5f &&
                localMrb.y > 1.0f && localMrb.y < 2.5f || hasMarble)
            {
                hasMarble = mcamera.marble.isActiveAndEnabled || !OverlayCamera.gamePauseEnabled;
                mcamera.MoveBack();
                // The marble is pinned 1.5 above the base with zero velocity, so its motion comes
                // only from the cart.
                mrb.position = cartBase.position + cartBase.up * 1.5f;
                mrb.velocity = Vector3.zero;
                mrb.angularVelocity = Vector3.zero;

                Vector3 rideDir = Vector3.zero + InputSystem.GetControl("Horizontal", false) * mcamera.transform.right +
                    InputSystem.GetControl("Vertical", false) * mcamera.transform.forward;
                // Target tilt is the input projected onto the cart's right. It is clamped to ±0.99
                // so that branch indices stay in range.
                target = Mathf.Clamp(Vector3.Dot(rideDir, transform.right), -0.99f, 0.99f);
            }
        }

        jumpT -= Time.deltaTime;
        if (jumpT < 0.0f)
        {
            if (hasMarble)
            {
                // When the jump ends, the marble's blast becomes available again at once.
                Camera.main.GetComponent<MarbleCamera>().marble.InstantlyAllowBlast();
            }
            jumpT = 0.0f;
        }

        // Tilt eases toward its target, leaving 0.5% of the gap after one second; the base rolls
        // up to 60 degrees.
        tilt = Mathf.Lerp(tilt, target, 1.0f - Mathf.Pow(0.005f, Time.deltaTime));
        cartBase.localRotation = Quaternion.Euler(0.0f, 0.0f, -60.0f * tilt);
        // Jump height 10(t-t²) is 0 at t=0 and t=1 and peaks at 2.5 when t=0.5.
        float jTLocation = 10.0f * (jumpT - jumpT * jumpT);
        float angle = -60.0f * (Mathf.PI / 180.0f) * tilt;
        // The base rotates about a point 0.3 up and 0.6 to the side: -0.6 when tilt is negative,
        // +0.6 otherwise.
        if (tilt < 0.0f)
        {
            cartBase.localPosition = (-0.6f + 0.6f * Mathf.Cos(angle) + 0.3f * Mathf.Sin(angle)) * transform.right +
                (0.3f - 0.3f * Mathf.Cos(angle) + 0.6f * Mathf.Sin(angle)) * transform.up;
        }
        else
        {
            cartBase.localPosition = (0.6f - 0.6f * Mathf.Cos(angle) + 0.3f * Mathf.Sin(angle)) * transform.right +
                (0.3f - 0.3f * Mathf.Cos(angle) - 0.6f * Mathf.Sin(angle)) * transform.up;
        }
        cartBase.localPosition += Vector3.up * jTLocation;

        // During a jump the position blends from the take-off point (jumpT=1) back to the track
        // point (jumpT=0), which smooths lane and track switches.
        rb.MovePosition(Vector3.Lerp(
            sample.position + sample.right * splineOffset,
            jumpPreviousPos,
            jumpT));
        rb.MoveRotation(sample.rotation);
    }

    public double GetPercentage()
    {
        if (isPhysics)
        {
            // -1 marks physics mode, when no spline position applies.
            return -1.0;
        }
        return splinePercent;
    }

    public float GetMoveTimer()
    {
        return moveTimer;
    }

    public float GetTilt()
    {
        return tilt;
    }

    public float GetJumpHeight()
    {
        return 10.0f * (jumpT - jumpT * jumpT);
    }

    /// <summary>
    /// Starts the cart moving and resets the idle timer.
    /// </summary>
    public void SetSpeed(float newSpeed)
    {
        speed = newSpeed;
        isMoving = true;
        moveTimer = 0.0f;
    }

    public bool HasMarble()
    {
        return hasMarble;
    }

    public void OnBlast(Vector3 position)
    {
        if (isPhysics)
        {
            return;
        }
        // A jump happens only when the cart is not mid-jump and is carrying the marble.
        if (jumpT == 0.0f && hasMarble)
        {
            oneShotSource.PlayOneShot(jumpSound);
            jumpPreviousPos = transform.position;
            jumpT = 1.0f;

            MinecartTrackJumpability[] jumpabilities = spline.GetComponents<MinecartTrackJumpability>();
            foreach (MinecartTrackJumpability j in jumpabilities)
            {
                if (splinePercent >= j.startFraction && splinePercent <= j.endFraction)
                {
                    // A tilt past 0.33 toward the region's side switches to nextTrack, mapping the
                    // position linearly. Example: range 0.2 to 0.4, next range 0.5 to 0.9,
                    // position 0.3 gives fraction 0.5 and a new position of 0.7.
                    if (tilt < -0.33f && j.isLeft || tilt > 0.33f && !j.isLeft)
                    {
                        spline = j.nextTrack;
                        double fraction = (splinePercent - j.startFraction) / (j.endFraction - j.startFraction);
                        splinePercent = j.nextStartFraction + (j.nextEndFraction - j.nextStartFraction) * fraction;
                    }
                }
            }

            if (bmt != null)
            {
                // On boss tracks the lane shifts by one per jump, clamped to ±numSideTracks.
                if (tilt < -0.33f && trackIndex > -bmt.numSideTracks)
                {
                    --trackIndex;
                }
                if (tilt > 0.33f && trackIndex < bmt.numSideTracks)
                {
                    ++trackIndex;
                }
                splineOffset = bmt.trackOffset * trackIndex;
            }
        }
    }

    public void OnRespawn()
    {
        // Physics mode always ends here; the full reset to the start of initialSpline happens only
        // when isRespawning is set.
        hasMarble = false;
        isPhysics = false;
        SetLayer(0);
        if (isRespawning)
        {
            spline = initialSpline;
            sample = new SplineSample();
            splinePercent = 0.0;
            spline.Evaluate(splinePercent, sample);
            speed = 0.0f;
            trackIndex = 0;
            splineOffset = 0.0f;
            isMoving = false;

            rb.position = sample.position + sample.right * splineOffset;
            rb.rotation = sample.rotation;
        }
    }

    void SetLayer(int layer)
    {
        // Sets the layer on the GameObject of every collider in this object and its children.
        foreach (Collider collider in GetComponentsInChildren<Collider>())
        {
            collider.gameObject.layer = layer;
        }
    }

    public void ResetOnTrack()
    {
        Debug.Log(isPhysics);
        // Acts only in physics mode; the jump blend then glides the cart from its current position
        // onto the start of the spline.
        if (!isPhysics) { return; }

        isPhysics = false;
        SetLayer(0);
        sample = new SplineSample();
        splinePercent = 0.0;
        spline.Evaluate(splinePercent, sample);
        float estimatedTrackIndex = Vector3.Dot(transform.position - sample.position, sample.right);
        // The nearest lane comes from the sideways distance. A result of 0 is pushed to ±1.
        // Example: trackOffset 3 and offset 1.2 round to 0, then Sign makes it 1.
        trackIndex = Mathf.RoundToInt(estimatedTrackIndex / bmt.trackOffset);
        if (trackIndex == 0)
        {
            trackIndex = Mathf.RoundToInt(Mathf.Sign(estimatedTrackIndex));
        }
        if (trackIndex < -bmt.numSideTracks)
        {
            trackIndex = -bmt.numSideTracks;
        }
        if (trackIndex > bmt.numSideTracks)
        {
            trackIndex = bmt.numSideTracks;
        }
        splineOffset = trackIndex * bmt.trackOffset;
        jumpPreviousPos = transform.position;
        jumpT = 1.0f;
    }

    public void PlayHammerSound()
    {
        oneShotSource.PlayOneShot(hammerSound);
    }
}
