/*
 * Drives a player-rolled ball in Unity. Each physics step it reads stick input and named module
 * controls, applies gravity, rolling torque and push forces, and runs jump, ground-slam, glue,
 * magnet, oil, bubble, gun-style, glider, shadow, pause and ethereal behaviours. Those modes
 * change forces, collider material, scale, panel animations, target colour and audio volumes.
 * Collision callbacks pick bounce and rolling sounds from the touched surface. Explode, Die and
 * Respawn form the death cycle, which ends by notifying registered observers. Other scripts change
 * state through the public methods, such as magnet pulls, control locks and invincibility.
 */
using System;
using System.Collections.Generic;
using Dreamteck.Splines.Primitives;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reaches its Rigidbody, Collider, CheckCollision, GrapplePower, GliderPower and AudioSource
/// through GetComponent on the same object, so all of them must be present. Most mode state lives
/// in fields that FixedUpdate both reads and writes within one step, so the order of its sections
/// matters.
/// </summary>
public class MarbleControl : MonoBehaviour
{
    //Determines gravity direction and physics behavior throughout, controls whether slow-mo should be on etc, too monolithic
    public Vector3 gravityDirection = Vector3.down;
    public float gravityStrength = 1;

    /// <summary>
    /// Scales both rolling torques. newAngularControl multiplies it further when the stick points
    /// against the current velocity.
    /// </summary>
    public float angularControl = 1.5f;
    /// <summary>
    /// Base push force from the stick. Grappling multiplies it by 3, or by 4.5 with upgrade 10.
    /// </summary>
    public float linearControl = 5.0f;
    /// <summary>
    /// Target speed away from the contact normal after a jump, not an impulse size. The jump only
    /// adds whatever is missing to reach it.
    /// </summary>
    public float jumpControl = 7.5f;

    /// <summary>
    /// Static, so it is shared by every instance. When true, gravity and oil buoyancy are scaled by
    /// 0.166.
    /// </summary>
    public static bool sigmaMode;

    public MarbleCamera camera;
    /// <summary>
    /// Loaded from PlayerPrefs "Invincibility" in Start and written back by
    /// TurnOn/TurnOffInvincibility. While set, Explode and Die return early unless forceDie is
    /// passed.
    /// </summary>
    private bool isInvincible;

    /// <summary>
    /// Shadow-mode slingshot vector. It grows opposite to stick input and is clamped to length 1,
    /// then converted to velocity when the stick is released.
    /// </summary>
    private Vector3 totalStickPull = Vector3.zero;

    /// <summary>
    /// Not assigned in this class. FixedUpdate reads it to add buoyancy and drag and to choose the
    /// oil collider material.
    /// </summary>
    public bool isInOil = false;
    public PhysicMaterial normalMaterial;
    public PhysicMaterial oilMaterial;
    public PhysicMaterial glueMaterial;

    //How much does the marble listen to input when jumping, basically
    private bool jumpDisabled = false;

    /// <summary>
    /// Blast (ground slam) gate. It is cleared when a blast fires and set again after the 0.2 s
    /// blastTimer once the ball touches ground or spends extraBlast.
    /// </summary>
    private bool blastEnabled = true;
    private float blastTimer = 0;
    /// <summary>
    /// Direction the blast pushes along. It is the last contact normal, or straight against gravity
    /// while grappling.
    /// </summary>
    private Vector3 blastNormal = Vector3.up;

    /// <summary>
    /// One-use airborne refills granted by upgrades: extraBlast by upgrade 2, extraFlap by upgrade
    /// 5. Ground contact restores them.
    /// </summary>
    private bool extraBlast = false;
    private bool extraFlap = false;

    //Everything related to wrench panels, except for opening and closing (which is part of jump, gun, ...)
    public MarblePanel[] panels;
    public MarbleGun gun;
    /// <summary>
    /// Glider flap clock. 100 means a flap is ready (50 or more). A flap sets it to 0, and it then
    /// counts up in seconds, stopping once it is no longer below 40.
    /// </summary>
    private float flapTime = 100;

    //Everything related to panel colors
    public MarbleColor colorControl;
    /// <summary>
    /// Indices fed to ComputeBaseColor: hue wraps modulo 30, saturation is divided by 5 and value
    /// by 6. They are saved as "hue sat val".
    /// </summary>
    public int baseColorHue = 17;
    public int baseColorSat = 5;
    public int baseColorVal = 3;
    private Color baseColor;

    /// <summary>
    /// Observers are only added here. Respawn observers have no unregister method, while blast
    /// observers can be removed.
    /// </summary>
    private List<HasOnRespawn> respawnObservers = new List<HasOnRespawn>();
    private List<HasOnBlast> blastObservers = new List<HasOnBlast>();

    //And audio sources for those sounds
    public AudioSource bounceSource;
    public AudioSource jumpSource;
    public AudioSource blastSource;
    public AudioSource hoverSource;
    public AudioSource gunSource;
    public AudioSource pauseSource;
    public AudioSource shadowSource;
    public AudioSource gliderSource;
    public AudioSource gliderFlapSource;
    public AudioSource ethereal1Source;
    public AudioSource ethereal2Source;
    public AudioSource etherealTeleSource;
    public AudioSource tunnelSource;
    public AudioSource magnetSource;
    public AudioClip gunOnSound;
    public AudioClip gunOffSound;
    public AudioClip blastSound;

    public GameObject explodingPrefab;
    public AudioClip explodeSound;

    public ParticleSystem flamethrower;
    public AudioSource flamethrowerSource;

    /// <summary>
    /// Played in turn, one per Die call. rvI wraps to 0 after the last entry.
    /// </summary>
    public VoiceOver[] respawnVoices;
    int rvI = 0;

    public int respawnCount = 0;

    /// <summary>
    /// Hover sound level, ramped between 0 and 1 at 2 per second. Gun, rocket and glider modes
    /// raise it; other modes lower it.
    /// </summary>
    private float floatSoundT;

    private bool isUsingGun = false;
    private bool isUsingGlider = false, isShadowed;
    private bool pauseSound;

    public Outline outline;

    /// <summary>
    /// A free bubble hit. PopBubble consumes it instead of popping. It is refilled from upgrade 6
    /// whenever the bubble control drops to 0.2 or below.
    /// </summary>
    private bool extraBubble = true;

    /*
     * Some parts of visuals
     */
    //Go to a second position with ethereal
    public GameObject etherealEffect, etherealBall;
    /// <summary>
    /// Anchor the ethereal ghost ball is offset from. It follows the ball while the control is
    /// held, or stays at the first press position with upgrade 8.
    /// </summary>
    private Vector3 etherealPosition;
    bool etherealPressed;

    //Shadow Mode visuals
    public Transform shadowDisk, shadowLine;
    public GameObject marbleModel;

    /*
     * Bubble Mode details
     */
    private float bubbleT = 0;
    /// <summary>
    /// Set by PopBubble. It holds bubbleT at 0 until the bubble control is released, so a held
    /// button cannot re-inflate the bubble.
    /// </summary>
    private bool bubblePopped;
    public Transform bubbleSphere;
    public AudioSource bubbleSource;
    public AudioClip rollingBubble, bounceBubble, bubblePopClip;
    public GameObject blastSpherePrefab;

    /*
     * More values for physics related "gravity changer" or other touch related stuff
     */
    private float highVelocityTimer;
    /// <summary>
    /// Below zero means the ball is stuck to a glue-capable surface. Contact sets it to -0.13 and
    /// it rises by deltaTime, so stickiness outlasts contact by about 0.13 s unless a raycast keeps
    /// refreshing it. A missed raycast sets it to 1.
    /// </summary>
    private float glueT = 1;
    private bool isGluey;
    private Vector3 glueNormal;
    /// <summary>
    /// Stays true only while MakeMagnety keeps being called. Each call gives 0.1 s before
    /// FixedUpdate clears it.
    /// </summary>
    private bool isMagnety;
    private float magnetTime;
    private Vector3 magnetNormal;
    private float magnetPitch = 1;
    private float magnetSoundAmount;

    //Even more sounds!
    public AudioClip glueRoll, glueBounce, glueJump;
    public AudioSource glueStart;
    /// <summary>
    /// Glue usage budget, clamped to 0–5 seconds. Glue is active only while this is below 4.99.
    /// </summary>
    private float glueTimer = 0;

    /// <summary>
    /// When false, stick input reads as zero but module controls still work. Only
    /// DisableControlsLite clears it.
    /// </summary>
    private bool canControlLite = true;

    public LightningMeshGeneration teleLightning;

    DynamoMusic dynamoMusic;

    /// <summary>
    /// Thirty RGB triples with components 0–5. ComputeBaseColor reads triple hue % 30 and divides
    /// each component by 5.
    /// </summary>
    int[] hueRgbValues = new []
    {
        5, 0, 0, 5, 1, 0, 5, 2, 0, 5, 3, 0, 5, 4, 0, 5, 5, 0, 4, 5, 0, 3, 5, 0,
        2, 5, 0, 1, 5, 0, 0, 5, 0, 0, 5, 1, 0, 5, 2, 0, 5, 3, 0, 5, 4, 0, 5, 5,
        0, 4, 5, 0, 3, 5, 0, 2, 5, 0, 1, 5, 0, 0, 5, 1, 0, 5, 2, 0, 5, 3, 0, 5,
        4, 0, 5, 5, 0, 5, 5, 0, 4, 5, 0, 3, 5, 0, 2, 5, 0, 1
    };

    /// <summary>
    /// Restores the saved colour, caches the music component and invincibility, indexes the panels,
    /// and then spawns through Respawn so that start-up and death use the same placement path.
    /// </summary>
    private void Start()
    {
        string colorData = SaveSystem.GetString(":BallColor");
        if (colorData != null)
        {
            try
            {
                // If parsing throws partway, the fields already parsed keep their new values and
                // the rest keep their inspector values. For example, "3 x 2" sets hue to 3, then
                // stops with sat and val unchanged.
                string[] colorInfo = colorData.Split(' ');
                baseColorHue = Int32.Parse(colorInfo[0]);
                baseColorSat = Int32.Parse(colorInfo[1]);
                baseColorVal = Int32.Parse(colorInfo[2]);
            }
            catch (Exception e)
            {
            }

            baseColor = ComputeBaseColor(baseColorHue, baseColorSat, baseColorVal);
        }

        dynamoMusic = FindObjectOfType<DynamoMusic>();

        isInvincible = PlayerPrefs.GetInt("Invincibility") > 0;

        // Raised so spin speed is not capped by the Rigidbody's default limit.
        GetComponent<Rigidbody>().maxAngularVelocity = 100000;

        colorControl.targetColor = baseColor;
        colorControl.currentColor = baseColor;

        // FixedUpdate addresses panels 0 to 19 directly, so this array needs at least 20 entries.
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].panelIndex = i;
        }

        Respawn();
    }

    /// <summary>
    /// Call after changing the hue, sat or val fields. It also saves them in the same
    /// space-separated form that Start parses.
    /// </summary>
    public void RecomputeBaseColor()
    {
        baseColor = ComputeBaseColor(baseColorHue, baseColorSat, baseColorVal);
        colorControl.targetColor = baseColor;
        SaveSystem.SetString(":BallColor",
            baseColorHue + " " + baseColorSat + " " + baseColorVal);
        SaveSystem.SaveGame();
    }

    private void Update()
    {
        // Recomputed every frame, so field changes show up even without RecomputeBaseColor, but
        // they are only saved by that method.
        baseColor = ComputeBaseColor(baseColorHue, baseColorSat, baseColorVal);
        outline.enabled = camera.IsBack();
    }

    /// <summary>
    /// Worked example: hue 17, sat 5, val 3. Hue 17 % 30 is 17, so entries 51–53 are read. Sat 5/5
    /// = 1 keeps the pure hue. Val 3/6 = 0.5 gives half brightness. Lerp clamps its factor, so sat
    /// above 5 or val above 6 changes nothing further.
    /// </summary>
    Color ComputeBaseColor(int baseColorHue, int baseColorSat, int baseColorVal)
    {
        baseColorHue = baseColorHue % 30;
        float r = hueRgbValues[3 * baseColorHue] / 5f;
        float g = hueRgbValues[3 * baseColorHue + 1] / 5f;
        float b = hueRgbValues[3 * baseColorHue + 2] / 5f;

        Color hue = new Color(r, g, b);

        Color sat = Color.Lerp(Color.white, hue, baseColorSat / 5f);

        Color val = Color.Lerp(Color.black, sat, baseColorVal / 6f);

        return val;
    }

    public Color GetBaseColor()
    {
        return baseColor;
    }

    /// <summary>
    /// Runs in a fixed order: timers and glue, control frame, input, gravity, oil, torque and push,
    /// shadow slingshot, jump, glue and magnet pulls, blast, exclusive modes, scale, pause,
    /// ethereal, audio. The jump adds its impulse to the local velocity copy, so a blast in the
    /// same step starts from post-jump velocity.
    /// </summary>
    private void FixedUpdate()
    {
        CheckCollision check = GetComponent<CheckCollision>();

        Rigidbody rigidbody = GetComponent<Rigidbody>();

        Vector3 velocity = rigidbody.velocity;


        // MakeMagnety sets this to 0.1, so the magnet switches off about 0.1 s after the last
        // call. Inside FixedUpdate, Time.deltaTime is the fixed step.
        magnetTime -= Time.deltaTime;

        if (magnetTime < 0)
        {
            isMagnety = false;
        }

        
        float amount = 0;
        if (isMagnety)
        {
            // Target volume is speed/20, for example 0.5 at a speed of 10. The actual level
            // approaches it at 6 per second.
            amount = rigidbody.velocity.magnitude / 20;
        }

        magnetSoundAmount = Mathf.MoveTowards(magnetSoundAmount, amount, Time.deltaTime * 6);

        magnetSource.volume = magnetSoundAmount;
        magnetSource.pitch = magnetPitch;

        // Stopping near silence keeps the source from playing at zero volume.
        if (magnetSoundAmount <= 0.001f)
        {
            if (magnetSource.isPlaying)
            {
                magnetSource.Stop();
            }
        }
        else
        {
            if (!magnetSource.isPlaying)
            {
                magnetSource.Play();
            }
        }

        // Checked before isGluey is updated, so the start sound plays only on the step glue turns
        // on.
        if (ModuleLists.GetControl("glue") > 0.5f && glueTimer < 4.99f && !isGluey)
        {
            glueStart.Play();
        }

        isGluey = ModuleLists.GetControl("glue") > 0.5f && glueTimer < 4.99f;

        if (isGluey)
        {
            // Upgrade 9 slows consumption, so the 5 s budget lasts 7.5 s.
            if (MarbleUpgrades.instance.moduleUpgrades[9])
            {
                glueTimer += Time.deltaTime / 1.5f;
            }
            else
            {
                glueTimer += Time.deltaTime;
            }

            rigidbody.angularDrag = 5;
        }
        else
        {
            // Recharge happens only when glue is released, at double rate, so an empty budget
            // refills in 2.5 s. While held but exhausted, it neither drains nor refills.
            if (ModuleLists.GetControl("glue") <= 0.5f)
            {
                glueTimer -= 2 * Time.deltaTime;
            }

            rigidbody.angularDrag = 1.8f;
        }

        glueTimer = Mathf.Clamp(glueTimer, 0, 5);


        glueT += Time.deltaTime;

        if (check.isColliding && check.otherMaterial != null && check.otherMaterial.allowsGlue)
        {
            glueT = -0.13f;
            glueNormal = check.normal;
        }
        else
        {
            // Casts 0.6 units back toward the last glue surface. A glue-capable hit refreshes
            // stickiness even without a reported collision; a miss releases it at once.
            if (Physics.Raycast(rigidbody.position, -glueNormal, out RaycastHit hit, 0.6f))
            {
                if (glueT < 0 && hit.collider.GetComponent<SonicSurface>() != null &&
                    hit.collider.GetComponent<SonicSurface>().material.allowsGlue)
                {
                    glueT = -0.13f;
                }
            }
            else
            {
                glueT = 1;
            }
        }

        // Input axes start as camera axes and are then flattened onto the plane the ball currently
        // treats as floor.
        Vector3 right = camera.transform.right;
        Vector3 forward = camera.transform.forward;
        Vector3 up = camera.transform.up;


        // Priority order: active glue contact, then magnet, then gravity. In zero gravity the raw
        // camera axes stay.
        if (isGluey && glueT < 0)
        {
            right = Vector3.ProjectOnPlane(right, -glueNormal).normalized;
            forward = Vector3.ProjectOnPlane(forward, -glueNormal).normalized;
            up = glueNormal;
        }
        else if (isMagnety)
        {
            right = Vector3.ProjectOnPlane(right, -magnetNormal).normalized;
            forward = Vector3.ProjectOnPlane(forward, -magnetNormal).normalized;
            up = magnetNormal;
        }
        else if (gravityStrength >= 0.001f)
        {
            right = Vector3.ProjectOnPlane(right, gravityDirection).normalized;
            forward = Vector3.ProjectOnPlane(forward, gravityDirection).normalized;
            up = -gravityDirection;
        }
        
        // In Unity's left-handed frame, Cross(right, forward) points opposite up, so for an
        // upright camera rolldir is -1, and forward * rolldir * -controlX pushes forward for
        // positive Vertical. When the frame is inverted, such as glue on a ceiling, the sign flips
        // and controls still match the view.
        float rolldir = Vector3.Dot(Vector3.Cross(right, forward), up);


        float controlX = canControlLite ? InputSystem.GetControl("Vertical") : 0;
        float controlZ = canControlLite ? InputSystem.GetControl("Horizontal") : 0;


        // Diagonal input is limited to length 1. For example, (1, 1) has length 1.414 and becomes
        // (0.707, 0.707).
        float control = Mathf.Sqrt(controlX * controlX + controlZ * controlZ);
        if (control > 1)
        {
            controlX /= control;
            controlZ /= control;
        }


        // Applied after normalising, so this upgrade allows a stick magnitude up to 1.4.
        if (MarbleUpgrades.instance.selfUpgrades[0])
        {
            controlX *= 1.4f;
            controlZ *= 1.4f;
        }


        // A sleeping Rigidbody would ignore the forces below until woken.
        if (rigidbody.IsSleeping())
        {
            rigidbody.WakeUp();
        }

        // Set for 0.1 s after an ethereal teleport. Any velocity above 100 in that window is
        // zeroed, which catches the jump caused by moving the body directly.
        if (highVelocityTimer > 0)
        {
            highVelocityTimer -= Time.deltaTime;
            if (rigidbody.velocity.magnitude > 100)
            {
                rigidbody.velocity = Vector3.zero;
            }
        }

        float gravityScale = sigmaMode ? 0.166f : 1;
        
        //Gravity force! I forgot this existed in the first implementation of this project for Godot! This is pretty funky here, it uses an extra multiplier instead of purely relying on changing gravityStrength. Because the physics engine chokes up at even slightly too high acceleration
        //Yeah, gravity just warps all the movement lines where acceleration differs depending on parts of the movement force vs other parts
        if (ModuleLists.GetControl("pause") <= 0.5f)
        {
            // Shadow mode triples gravity (60 instead of 20). Pause applies none.
            if (ModuleLists.GetControl("shadow") > 0.5f)
            {
                rigidbody.AddForce(gravityDirection * gravityStrength * gravityScale * 60, ForceMode.Acceleration);
            }
            else
            {
                rigidbody.AddForce(gravityDirection * gravityStrength * gravityScale * 20, ForceMode.Acceleration);
            }
        }

        //Friction and velocity change direction forces! Someone at TASdvent wanted a proper description of this so I derived the formula and all the cross product simplifications rigorously, and simulated it to see that it fits
        //The completely arbitrary constants didn't match :/ so I had to tune them
        if (isInOil)
        {
            //Oil becomes thicker based on how much you submerge I guess, also getting scaled by gravity strength so shadow mode also makes it behave well
            rigidbody.AddForce(-gravityDirection * gravityStrength * gravityScale * (15 + 10 * bubbleT),
                ForceMode.Acceleration);
            //This one is the rotational friction
            Vector3 vel = rigidbody.velocity - OilTrigger.baseOilVelocity;
            //Well this ended up being literally like air drag
            rigidbody.AddForce(-vel * (vel.magnitude) / 20);
            //And derived using some cross product algebra I get this term (feb 19 2022)
            rigidbody.AddForce(Vector3.Cross(rigidbody.angularVelocity, rigidbody.velocity) / 100);
            // The collider material is reassigned every step with priority oil, then glue, then
            // normal.
            GetComponent<Collider>().material = oilMaterial;
        }
        else if (isGluey)
        {
            GetComponent<Collider>().material = glueMaterial;
        }
        else
        {
            GetComponent<Collider>().material = normalMaterial;
        }

        // Cleared after use, so a value set there affects only the next physics step unless it is
        // set again.
        OilTrigger.baseOilVelocity = Vector3.zero;

        //Arrow keys behavior
        Vector3 covariant = forward * rolldir * -controlX + right * controlZ;
        //The highest multiplier here should probably be around 5
        float controlCenterModifier = MarbleUpgrades.instance.selfUpgrades[4] ? 1.8f : 0.6f;
        //Just a formula to make it work well
        float newAngularControl = 1 - controlCenterModifier *
            Mathf.Min(0, Vector3.Dot(covariant.normalized, rigidbody.velocity.normalized));

        //Torque into given direction, plus torque into orthogonal one
        if (ModuleLists.GetAltControl("grapple") <= 0.5f && ModuleLists.GetAltControl("shoot") <= 0.5f &&
            ModuleLists.GetAltControl("teleport") <= 0.5f && ModuleLists.GetControl("rocket") <= 0.5f &&
            ModuleLists.GetControl("pause") <= 0.5f && ModuleLists.GetControl("shadow") <= 0.5f &&
            ModuleLists.GetAltControl("glider") <= 0.5f &&
            !(ModuleLists.GetControl("ethereal") > 0.5f && ModuleLists.GetAltControl("ethereal") > 0.5f))
        {
            // newAngularControl is 1 when the stick is with or across the motion, and up to 1.6
            // (2.8 with upgrade 4) when it points fully against it, to help braking. In zero
            // gravity sideways input spins about up instead of forward.
            if (gravityStrength < 0.001f)
            {
                rigidbody.AddTorque(right * controlX * angularControl * newAngularControl);
                rigidbody.AddTorque(up * rolldir * controlZ * angularControl * newAngularControl);
            }
            else
            {
                rigidbody.AddTorque(right * controlX * angularControl * newAngularControl);
                rigidbody.AddTorque(forward * rolldir * controlZ * angularControl * newAngularControl);
            }
        }


        //Force caused by arrow keys
        float linearForce = linearControl;
        // Grapple multipliers stack: 3 × 1.5 = 4.5 times linearControl with upgrade 10.
        if (GetComponent<GrapplePower>().IsGrappling())
        {
            linearForce *= 3f;

            //Extra grapple speed
            if (MarbleUpgrades.instance.moduleUpgrades[10])
            {
                linearForce *= 1.5f;
            }
        }

        //Movement side to side behavior
        if (ModuleLists.GetControl("pause") <= 0.5f && (ModuleLists.GetControl("shadow") <= 0.5f || MarbleUpgrades.instance.moduleUpgrades[4])
            && !(ModuleLists.GetControl("ethereal") > 0.5f && ModuleLists.GetAltControl("ethereal") > 0.5f))
        {
            // Skipped in pause, in ethereal aiming, and in shadow mode unless upgrade 4. In zero
            // gravity forward input pushes along the camera's up axis.
            if (gravityStrength < 0.001f)
            {
                rigidbody.AddForce(up * rolldir * -controlX * linearForce);
                rigidbody.AddForce(right * controlZ * linearForce);
            }
            else
            {
                rigidbody.AddForce(forward * rolldir * -controlX * linearForce);
                rigidbody.AddForce(right * controlZ * linearForce);
            }
        }


        //Line to the point in shadow mode
        if (ModuleLists.GetControl("shadow") > 0.5f && !MarbleUpgrades.instance.moduleUpgrades[4])
        {
            //Line sticks to rest position, turns off when controls are touched and restores the speed it had when exactly on the line
            Vector3 controlVector = forward * rolldir * -controlX + right * controlZ;
            // Holding full input for about 1/3 s fills the pull to length 1. The pull points away
            // from the input, like drawing back a slingshot.
            totalStickPull -= controlVector * Time.deltaTime * 3;
            if (totalStickPull.magnitude > 1)
            {
                totalStickPull = totalStickPull.normalized;
            }

            // On release, adds pull × 20 to the velocity, then caps the component along the pull
            // direction at 20. For example, with a full pull and 5 already along it, the result of
            // 25 is cut to 20. The pull then resets.
            if (controlVector.magnitude < 0.1f)
            {
                Vector3 direction = totalStickPull * 20;
                Vector3 newVelocity = rigidbody.velocity;
                newVelocity += direction;
                float parallel = Vector3.Dot(newVelocity, direction.normalized);
                if (parallel > 20)
                {
                    newVelocity -= direction.normalized * (parallel - 20);
                }

                rigidbody.AddForce(newVelocity - rigidbody.velocity, ForceMode.VelocityChange);
                totalStickPull = Vector3.zero;
            }


            // The z scale shows pull length. Rotation is updated only when the pull is not zero,
            // since LookRotation needs a non-zero vector.
            shadowLine.localScale = new Vector3(1, 1, Mathf.Max(0.001f, totalStickPull.magnitude));
            if (totalStickPull.magnitude > 0.001f)
            {
                shadowLine.rotation = Quaternion.LookRotation(-totalStickPull);
            }
        }
        else
        {
            totalStickPull = Vector3.zero;
            shadowLine.localScale = new Vector3(1, 1, 0);
        }


        // The rolling sound from OnCollisionStay is muted whenever CheckCollision reports no
        // contact.
        GetComponent<AudioSource>().mute = !check.isColliding;

        //Jump behavior
        if (!jumpDisabled && check.isColliding && ModuleLists.GetControl("jump") > 0.5f &&
            ModuleLists.GetControl("grapple") <= 0.5f && ModuleLists.GetControl("shoot") <= 0.5f &&
            ModuleLists.GetControl("rocket") <= 0.5f && ModuleLists.GetControl("pause") <= 0.5f &&
            ModuleLists.GetControl("teleport") <= 0.5f && ModuleLists.GetControl("shadow") <= 0.5f &&
            ModuleLists.GetControl("bubble") <= 0.5f)
        {
            //Sometimes multiple jumps are allowed for some extra reflexes :P
            check.EndCoyoteTime();

            //Doesn't matter, adding force just to jump in this direction, could also make a function using bools for a slightly more complicated approach
            jumpDisabled = true;
            // EnableJump runs 0.1 s later, so at most one jump fires per contact burst.
            Invoke("EnableJump", 0.1f);


            //This is all taken out of the box due to proper physics handling in graceful level 6
            //Not having to care for it is the point I guess
            //UPDATE: Looks like it worked in one situation but not in others lol
            Collider otherCollider = check.other;
            // Velocity of the touched body at the contact point is its linear velocity plus
            // angular velocity crossed with the offset from its centre.
            Rigidbody otherBody = null;
            if (otherCollider != null)
            {
                otherBody = otherCollider.attachedRigidbody;
            }

            Vector3 otherVelocity = Vector3.zero;
            if (otherBody != null)
            {
                Vector3 linVel = otherBody.velocity;
                Vector3 angVel = otherBody.angularVelocity;
                Vector3 objPos = otherBody.position;
                Vector3 contactPos = check.point;
                Vector3 offset = Vector3.Cross(angVel, contactPos - objPos);

                otherVelocity = linVel + offset;
            }

            // Tops the relative normal speed up to jumpControl. With jumpControl 7.5 and the ball
            // moving into the surface at -2, the added speed is 9.5. If the ball already leaves at
            // 8, nothing is added.
            Vector3 normal = check.normal * jumpControl;
            float normalMomentum = Vector3.Dot(rigidbody.velocity - otherVelocity, check.normal);
            if (normalMomentum < jumpControl)
            {
                normal -= check.normal * normalMomentum;
                
                rigidbody.AddForce(normal * rigidbody.mass, ForceMode.Impulse);
                velocity += normal;
                
                if (otherBody != null)
                {
                    // An equal and opposite impulse is applied to the touched body at the contact
                    // point, so moving platforms are pushed back.
                    otherBody.AddForceAtPosition(-normal * rigidbody.mass, check.point, ForceMode.Impulse);
                }
            }

            // Flashes a jump colour and sets the target back to the base colour.
            colorControl.currentColor = new Color(0, 0.6f, 1);
            colorControl.targetColor = baseColor;


            // Maps the contact normal in marble space to a panel. Pitch above 66° or below -66°
            // picks the pole panels 0 or 19. Otherwise pitch picks the ring (1–6, 7–12 or 13–18)
            // and yaw picks one of six 60° sectors.
            Vector3 localNormal = transform.InverseTransformDirection(check.normal);

            if (localNormal != Vector3.zero)
            {
                //The direction to point in relative to the marble
                Quaternion rotation = Quaternion.LookRotation(localNormal, Vector3.up);

                // eulerAngles.x lies in 0–360 and is shifted to -180–180, so that downward pitches
                // compare as negative.
                float xrot = rotation.eulerAngles.x;
                if (xrot > 180)
                {
                    xrot -= 360;
                }

                // Example: yaw 30 gives floor(330/60) - 1 = 4. Yaw 310 gives floor(50/60) - 1 =
                // -1, which wraps to sector 5.
                int yindex = Mathf.FloorToInt((360 - rotation.eulerAngles.y) / 60) - 1;
                if (yindex == -1)
                {
                    yindex = 5;
                }

                MarblePanel panel;
                if (xrot > 66)
                {
                    panel = panels[0];
                }
                else if (xrot < -66)
                {
                    panel = panels[19];
                }
                else if (xrot > 11)
                {
                    panel = panels[1 + yindex];
                }
                else if (xrot < -11)
                {
                    panel = panels[13 + yindex];
                }
                else
                {
                    panel = panels[7 + yindex];
                }

                panel.JumpAnimation(localNormal);
            }

            var surface = check.other.GetComponent<SonicSurface>();
            //And jumping on your own surface can also be fun
            if (surface == null)
            {
                // Touching a surface with no SonicSurface falls back to the marble's own one for
                // sounds.
                surface = GetComponent<SonicSurface>();
            }

            if (surface != null)
            {
                AudioClip clip = surface.material.jumpSound;

                if (isGluey && surface.material.allowsGlue)
                {
                    clip = glueJump;
                }

                jumpSource.PlayOneShot(clip);

                if (surface.isForceField)
                {
                    GetComponent<UpdateGlassPos>().AddRipple(jumpControl);
                }
            }

            if (dynamoMusic != null)
            {
                dynamoMusic.StartJump();
            }
        }

        //Gluey modifier and gliding!
        if (isGluey && glueT < 0)
        {
            // Cancels 15 of the 20 units of gravity acceleration when gravityScale is 1, and
            // presses 15 toward the glued surface.
            rigidbody.AddForce(-gravityDirection * gravityStrength * 15, ForceMode.Acceleration);
            rigidbody.AddForce(-glueNormal * 15, ForceMode.Acceleration);
        }

        if (isMagnety)
        {
            // Cancels gravity at 20 and pulls at 80 along the direction passed to MakeMagnety,
            // because magnetNormal stores its negation.
            rigidbody.AddForce(-gravityDirection * gravityStrength * 20, ForceMode.Acceleration);
            rigidbody.AddForce(-magnetNormal * 80, ForceMode.Acceleration);
        }

        if (check.isColliding)
        {
            // Ground contact readies the next flap and restores the extra flap.
            flapTime = 100;
            extraFlap = true;
        }

        //Ground slam behavior
        if (check.isColliding)
        {
            blastNormal = check.normal;
        }

        if (GetComponent<GrapplePower>().IsGrappling())
        {
            blastNormal = -gravityDirection.normalized;
        }

        if (blastEnabled && ModuleLists.GetControl("blast") > 0.5f && ModuleLists.GetControl("grapple") <= 0.5f &&
            ModuleLists.GetControl("shoot") <= 0.5f && ModuleLists.GetControl("rocket") <= 0.5f &&
            ModuleLists.GetControl("pause") <= 0.5f && ModuleLists.GetControl("teleport") <= 0.5f &&
            ModuleLists.GetControl("shadow") <= 0.5f && ModuleLists.GetControl("bubble") <= 0.5f)
        {
            // Locks blasting for at least 0.2 s. Re-enabling then needs ground contact or a stored
            // extraBlast.
            blastTimer = 0.2f;
            blastEnabled = false;

            //Same math as with Mario 64 long jumps. Not sure how I managed to find this but it's kinda powerful
            Vector3 tangentVel = Vector3.Project(velocity, blastNormal);
            // The part of velocity along blastNormal is removed, the rest is scaled by 1.2, and
            // 7.5 is added along the normal. Example: 5 across and -3 into the normal becomes 6
            // across and 7.5 out.
            Vector3 horizVel = velocity - tangentVel;
            horizVel *= 1.2f;
            horizVel += blastNormal * 7.5f;
            //Only applying sqrt math if the vertical velocity was upwards for impulse here
            if (Vector3.Dot(velocity, blastNormal) > 0)
            {
                // When the ball is already moving out along the normal, speeds combine as a root
                // sum of squares. For example, 10 out becomes sqrt(100 + 56.25) = 12.5.
                float tangentSpeed = tangentVel.magnitude;
                float tangentDotNormal = Vector3.Dot(horizVel, blastNormal);
                float newTangentSpeed = Mathf.Sqrt(tangentSpeed * tangentSpeed + tangentDotNormal * tangentDotNormal);
                horizVel = Vector3.ProjectOnPlane(horizVel, blastNormal) + blastNormal * newTangentSpeed;
            }

            // VelocityChange with the difference sets the velocity exactly to the new value,
            // whatever the mass.
            rigidbody.AddForce(horizVel - velocity, ForceMode.VelocityChange);

            Instantiate(blastSpherePrefab, rigidbody.position, Quaternion.identity);

            blastSource.PlayOneShot(blastSound);

            colorControl.currentColor = new Color(1, 0.8f, 0);
            colorControl.targetColor = baseColor;

            foreach (HasOnBlast observer in blastObservers)
            {
                observer.OnBlast(rigidbody.position);
            }

            // Gives each panel a normal matching the layout used for jump panel selection: 0 down,
            // three rings of six spaced at 60°, and 19 up.
            for (int i = 0; i < panels.Length; i++)
            {
                Vector3 normal;
                if (i == 0)
                {
                    normal = Vector3.down;
                }
                else if (i < 7)
                {
                    normal = Quaternion.AngleAxis(-60 * (i - 1), Vector3.up) * new Vector3(-0.8f, -0.6f, 0);
                }
                else if (i < 13)
                {
                    normal = Quaternion.AngleAxis(-60 * (i - 7), Vector3.up) * Vector3.right;
                }
                else if (i < 19)
                {
                    normal = Quaternion.AngleAxis(-60 * (i - 13), Vector3.up) * new Vector3(-0.8f, 0.6f, 0);
                }
                else
                {
                    normal = Vector3.up;
                }

                panels[i].JumpAnimation(normal);
            }
        }
        else if (!blastEnabled)
        {
            blastTimer -= Time.deltaTime;
            if (blastTimer < 0)
            {
                // On ground, blasting re-enables and extraBlast is refilled if upgrade 2 is owned.
                // In the air, a stored extraBlast is spent instead.
                if (check.isColliding)
                {
                    extraBlast = MarbleUpgrades.instance.moduleUpgrades[2];
                    blastEnabled = true;
                }
                else if (extraBlast)
                {
                    extraBlast = false;
                    blastEnabled = true;
                }
            }
        }
        else
        {
            // While blasting is already available, touching ground keeps the extra charge topped
            // up.
            if (check.isColliding && MarbleUpgrades.instance.moduleUpgrades[2])
            {
                extraBlast = true;
            }
        }


        //Quick note: positive rotation makes the marble roll forward, and positive z-torque rotates to the right

        //Flamethrower, taken from replay of Gravity Temple: Falling (3) but this is flat out wrong. It was raising the marble up :/
        //Added some configurations for able to hit walls even so
        bool usingRocket = false;
        //neg up direction
        GetComponent<GliderPower>().SetWingDir(-1);
        isUsingGlider = false;


        if (bubblePopped)
        {
            bubbleT = 0;
        }
        else
        {
            // Bubble size follows the control at 5 per second, so it takes 0.2 s to inflate fully.
            bubbleT = Mathf.MoveTowards(bubbleT, ModuleLists.GetControl("bubble"), Time.deltaTime * 5);
        }

        if (ModuleLists.GetControl("bubble") <= 0.2f)
        {
            bubblePopped = false;
            extraBubble = MarbleUpgrades.instance.moduleUpgrades[6];
        }

        // Scale 2 × bubbleT: full inflation gives a sphere scale of 2, and volume tracks the same
        // value.
        bubbleSphere.localScale = Vector3.one * bubbleT * 2.0f;
        bubbleSource.volume = bubbleT;

        //Modes that have a yes/no decision
        if (ModuleLists.GetControl("bubble") > 0.5f)
        {
            // Only the first matching branch runs: bubble, glue, shoot or teleport aim, grapple
            // aim, rocket, glider, shadow, else idle.
            colorControl.targetColor = new Color(1, 0.6f, 0);
            floatSoundT -= Time.deltaTime * 2;
            if (floatSoundT <= 0)
            {
                floatSoundT = 0;
            }
        }
        else if (ModuleLists.GetControl("glue") > 0.5f)
        {
            colorControl.targetColor = new Color(0.6f, 1, 0);
            floatSoundT -= Time.deltaTime * 2;
            if (floatSoundT <= 0)
            {
                floatSoundT = 0;
            }
        }
        //Modes that analog controls change ability
        else if (ModuleLists.GetAltControl("shoot") > 0.5f || ModuleLists.GetAltControl("teleport") > 0.5f)
        {
            if (!isUsingGun)
            {
                // The gun sound plays only on entering an aiming mode, since isUsingGun is still
                // false on that step.
                gunSource.PlayOneShot(gunOnSound);
            }

            isUsingGun = true;

            // Spring-damper that hovers a point 0.19 below the centre along gravity. At depth 0.19
            // it exactly cancels the weight from Physics.gravity, at 0.39 it gives zero push, and
            // it damps velocity along the hit normal by 5 per unit.
            if (gravityStrength >= 0.001f)
            {
                //Stabilize when pointing at collider
                if (Physics.Raycast(transform.position + gravityDirection * 0.19f, gravityDirection,
                    out RaycastHit hit, 0.4f, ~2048))
                {
                    float depth = Vector3.Distance(transform.position + gravityDirection * 0.19f, hit.point);
                    Vector3 force = (1 + 5 * (0.19f - depth)) * hit.normal * Physics.gravity.magnitude *
                                    rigidbody.mass - 5 * Vector3.Project(rigidbody.velocity, hit.normal);

                    rigidbody.AddForce(force);
                }
            }

            // Turns the ball toward the camera rotation tipped 90° about x at 180° per second. For
            // example, a 90° gap with a 0.02 step gives t = 0.04, about 3.6°. With gravity this
            // happens only when no floor lies within 0.1 of the cast start.
            if (gravityStrength < 0.001f)
            {
                Quaternion r = camera.transform.rotation * Quaternion.Euler(90, 0, 0);
                float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                if (rot_diff > 0)
                {
                    rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                        180 * Time.deltaTime / rot_diff));
                }
            }
            else
            {
                if (!Physics.Raycast(transform.position + gravityDirection * 0.2f,
                    gravityDirection, out RaycastHit hit, 0.1f, ~2048))
                {
                    Quaternion r = camera.transform.rotation * Quaternion.Euler(90, 0, 0);
                    float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                    if (rot_diff > 0)
                    {
                        rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                            180 * Time.deltaTime / rot_diff));
                    }
                }
            }

            panels[0].OpenGun(true);

            if (ModuleLists.GetAltControl("teleport") > 0.5f)
            {
                colorControl.targetColor = new Color(1, 1, 1);
            }
            else
            {
                colorControl.targetColor = new Color(0.4f, 1, 0);
            }

            floatSoundT += Time.deltaTime * 2;
            if (floatSoundT >= 1)
            {
                floatSoundT = 1;
            }
        }
        else if (ModuleLists.GetAltControl("grapple") > 0.5f)
        {
            if (!isUsingGun)
            {
                gunSource.PlayOneShot(gunOnSound);
            }

            isUsingGun = true;

            if (gravityStrength >= 0.001f)
            {
                //Stabilize when pointing at collider
                if (Physics.Raycast(transform.position + gravityDirection * 0.19f, gravityDirection,
                    out RaycastHit hit, 0.4f, ~2048))
                {
                    float depth = Vector3.Distance(transform.position + gravityDirection * 0.19f, hit.point);
                    Vector3 force = (1 + 5 * (0.19f - depth)) * hit.normal * Physics.gravity.magnitude *
                                    rigidbody.mass - 5 * Vector3.Project(rigidbody.velocity, hit.normal);

                    rigidbody.AddForce(force);
                }
            }

            // Grapple aiming turns at 2880° per second and holds its orientation once a grapple is
            // attached.
            if (!GetComponent<GrapplePower>().IsGrappling())
            {
                if (gravityStrength < 0.001f)
                {
                    Quaternion r = camera.transform.rotation * Quaternion.Euler(90, 0, 0);
                    float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                    if (rot_diff > 0)
                    {
                        rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                            2880 * Time.deltaTime / rot_diff));
                    }
                }
                else
                {
                    if (!Physics.Raycast(transform.position + gravityDirection * 0.2f,
                        gravityDirection, out RaycastHit hit, 0.1f, ~2048))
                    {
                        Quaternion r = camera.transform.rotation * Quaternion.Euler(90, 0, 0);
                        float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                        if (rot_diff > 0)
                        {
                            rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                                2880 * Time.deltaTime / rot_diff));
                        }
                    }
                }
            }

            panels[0].OpenGun(true);
            colorControl.targetColor = new Color(1, 0.2f, 0);
            floatSoundT += Time.deltaTime * 2;
            if (floatSoundT >= 1)
            {
                floatSoundT = 1;
            }
        }
        else if (ModuleLists.GetControl("rocket") > 0.5f)
        {
            if (!isUsingGun)
            {
                gunSource.PlayOneShot(gunOnSound);
            }

            isUsingGun = true;
            Vector3 floorNormal = -gravityDirection;
            if (gravityStrength >= 0.001f)
            {
                //Stabilize when pointing at collider
                if (Physics.Raycast(transform.position + gravityDirection * 0.19f, gravityDirection,
                    out RaycastHit hit, 0.4f, ~2048))
                {
                    float depth = Vector3.Distance(transform.position + gravityDirection * 0.19f, hit.point);
                    Vector3 force = (1 + 5 * (0.19f - depth)) * hit.normal * Physics.gravity.magnitude *
                                    rigidbody.mass - 5 * Vector3.Project(rigidbody.velocity, hit.normal);

                    rigidbody.AddForce(force);

                    // The ground hit's normal replaces the gravity-based floor normal for
                    // orienting the rocket.
                    floorNormal = hit.normal;
                }
            }

            //Forces in the gravity straight under, but orthogonal to the floor

            //ROCKET BOOSTS CAN RISE THE MARBLE UP! Gives the idea of flying

            if (gravityStrength < 0.001f)
            {
                Quaternion r = Quaternion.LookRotation(-camera.transform.forward, camera.transform.up) *
                               Quaternion.Euler(90, 0, 0);
                float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                if (rot_diff > 0)
                {
                    rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                        1440 * Time.deltaTime / rot_diff));
                }

                // Thrust fires only when within 10° of the target facing. It pushes along
                // -transform.up at 10, or 15 with upgrade 3.
                if (rot_diff < 10)
                {
                    Vector3 force = -10 * gameObject.transform.up;
                    if (MarbleUpgrades.instance.moduleUpgrades[3])
                    {
                        force *= 1.5f;
                    }

                    rigidbody.AddForce(force);
                    usingRocket = true;
                }
            }
            else
            {
                if (!Physics.Raycast(transform.position + gravityDirection * 0.2f,
                    gravityDirection, out RaycastHit hit, 0.1f, ~2048))
                {
                    Quaternion r = Quaternion.LookRotation(
                                       Vector3.ProjectOnPlane(-camera.transform.forward, floorNormal),
                                       camera.transform.up) *
                                   Quaternion.Euler(90, 0, 0);
                    float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                    if (rot_diff > 0)
                    {
                        rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                            1440 * Time.deltaTime / rot_diff));
                    }

                    if (rot_diff < 10)
                    {
                        Vector3 force = -10 * gameObject.transform.up;
                        if (MarbleUpgrades.instance.moduleUpgrades[3])
                        {
                            force *= 1.5f;
                        }

                        rigidbody.AddForce(force);
                        usingRocket = true;
                    }
                }
            }

            panels[0].OpenGun(true);
            colorControl.targetColor = new Color(1, 0, 0);
            floatSoundT += Time.deltaTime * 2;
            if (floatSoundT >= 1)
            {
                floatSoundT = 1;
            }
        }
        else if (ModuleLists.GetAltControl("glider") > 0.5f)
        {
            if (flapTime < 40)
            {
                flapTime += Time.deltaTime;
            }

            // With upgrade 5, one mid-air reflap becomes ready 0.5 s after a flap by jumping
            // flapTime to 100. Landing restores that chance.
            if (flapTime > 0.5f && flapTime < 40 && extraFlap && MarbleUpgrades.instance.moduleUpgrades[5])
            {
                extraFlap = false;
                flapTime = 100;
            }

            // resetTime is 1 right after a flap and falls linearly to 0 by 0.5 s. When flapTime is
            // 100 it is 0.
            var resetTime = Mathf.Max(0, 1 - 2 * flapTime);
            //Flap and upwards result!
            if (ModuleLists.GetControl("glider") > 0.5f && flapTime >= 50)
            {
                flapTime = 0;
                GetComponent<GliderPower>().Flap();
                gliderFlapSource.Play();
            }

            if (!isUsingGun)
            {
                gunSource.PlayOneShot(gunOnSound);
            }

            isUsingGun = true;

            if (gravityStrength >= 0.001f)
            {
                //Stabilize when pointing at collider
                if (Physics.Raycast(transform.position + gravityDirection * 0.19f, gravityDirection,
                    out RaycastHit hit, 0.4f, ~2048))
                {
                    float depth = Vector3.Distance(transform.position + gravityDirection * 0.19f, hit.point);
                    Vector3 force = (1 + 5 * (0.19f - depth)) * hit.normal * Physics.gravity.magnitude *
                                    rigidbody.mass - 5 * Vector3.Project(rigidbody.velocity, hit.normal);

                    rigidbody.AddForce(force);
                }
                else
                {
                    //Glider is flying
                    Vector3 downVector = transform.up;
                    // Turns falling into gliding. Force is the negated fall speed along gravity
                    // times a mix of the gravity, sideways and local-up axes. Vertical input moves
                    // the sideways weight from 0.3 toward 1. brakeForce gives lift in proportion
                    // to flat speed, fading over 0.5 s after a flap.
                    Vector3 horizontalVector = Vector3.Cross(gravityDirection, transform.up);
                    float horizontalness = 0.3f + 0.7f * InputSystem.GetControl("Vertical");
                    float turning = InputSystem.GetControl("Horizontal");
                    Vector3 decForce = 1 * gravityDirection + horizontalness * horizontalVector + turning * downVector;
                    Vector3 dec = -Vector3.Dot(rigidbody.velocity, gravityDirection) * decForce;
                    rigidbody.AddForce(dec);
                    Vector3 brakeForce = -5 * Vector3.ProjectOnPlane(rigidbody.velocity, gravityDirection).magnitude *
                                         gravityDirection * resetTime;
                    rigidbody.AddForce(brakeForce);
                }
            }

            Vector3 floorNormal = -gravityDirection;

            if (!Physics.Raycast(transform.position + gravityDirection * 0.2f,
                gravityDirection, out RaycastHit hit2, 0.1f, ~2048))
            {
                // Target facing follows the camera, tilted up to 20° by each stick axis.
                Quaternion r = Quaternion.LookRotation(
                                   Vector3.ProjectOnPlane(-camera.transform.forward, floorNormal),
                                   camera.transform.up) *
                               Quaternion.Euler(90, 90, 0) * Quaternion.Euler(
                                   -20 * InputSystem.GetControl("Horizontal"),
                                   20 * InputSystem.GetControl("Vertical"),
                                   0);
                //Flight orientation with analog stick
                float rot_diff = Quaternion.Angle(rigidbody.rotation, r);
                if (rot_diff > 0)
                {
                    rigidbody.MoveRotation(Quaternion.Slerp(rigidbody.rotation, r,
                        1440 * Time.deltaTime / rot_diff));
                }
            }
            

            panels[0].OpenGun();
            panels[19].OpenGun();
            //pos up direction
            GetComponent<GliderPower>().SetWingDir(1);

            colorControl.targetColor = new Color(0, 1, 0.8f);
            isUsingGlider = true;
            floatSoundT += Time.deltaTime * 2;
            if (floatSoundT >= 1)
            {
                floatSoundT = 1;
            }
        }
        else if (ModuleLists.GetControl("shadow") > 0.5f)
        {
            colorControl.targetColor = new Color(0.2f, 0, 1);
            // Shadow mode keeps the panels and gun state untouched, and isShadowed drives the tag
            // and shrink below.
            isShadowed = true;
        }
        else
        {
            if (isUsingGun)
            {
                gunSource.PlayOneShot(gunOffSound);
            }

            isUsingGun = false;

            panels[0].CloseGun();
            panels[19].CloseGun();

            colorControl.targetColor = baseColor;

            floatSoundT -= Time.deltaTime * 2;
            if (floatSoundT <= 0)
            {
                floatSoundT = 0;
            }

            isShadowed = false;
        }

        if (isShadowed)
        {
            // The tag switches between "Untagged" in shadow mode and "Player" otherwise, every
            // step.
            tag = "Untagged";
        }
        else
        {
            tag = "Player";
        }

        float scale = isShadowed ? 0.01f : 0.4f;

        // Scale moves at 4 per second between 0.4 and 0.01, and the model is hidden below 0.02.
        transform.localScale = Vector3.one *
                               Mathf.MoveTowards(transform.localScale.x, scale, Time.deltaTime * 4);

        marbleModel.SetActive(transform.localScale.x > 0.02f);

        float tt = Mathf.InverseLerp(0.4f, 0.01f, transform.localScale.x);
        // Counters the ball's shrink on the shadow disk. Local scale goes from 0.5 at full size to
        // 40 when shrunk, so the world size goes from 0.2 to 0.4 instead of vanishing.
        float shadowScale = Mathf.Lerp(0.2f, 0.4f, tt) / Mathf.Lerp(0.4f, 0.01f, tt);
        shadowDisk.localScale = Vector3.one * shadowScale;

        if (ModuleLists.GetControl("pause") > 0.5f)
        {
            if (!pauseSound)
            {
                pauseSource.Play();
                pauseSound = true;
            }

            // Pause drag is 30 with upgrade 7, otherwise 5, overriding the angularDrag the glue
            // section set earlier this step.
            if (MarbleUpgrades.instance.moduleUpgrades[7])
            {
                GetComponent<Rigidbody>().drag = 30;
                GetComponent<Rigidbody>().angularDrag = 30;
            }
            else
            {
                GetComponent<Rigidbody>().drag = 5;
                GetComponent<Rigidbody>().angularDrag = 5;
            }

            for (int i = 7; i < 13; i++)
            {
                panels[i].PauseAnimation(true, Quaternion.Euler(0, -60 * (i - 7), 0) * (-Vector3.right));
            }

            colorControl.targetColor = new Color(0, 0, 1);
        }
        else
        {
            if (pauseSound)
            {
                pauseSource.Stop();
                pauseSound = false;
            }


            GetComponent<Rigidbody>().drag = 0;
            // Restates the glue-dependent angular drag, because the pause branch may have
            // overwritten it in earlier steps.
            GetComponent<Rigidbody>().angularDrag = isGluey ? 5 : 1.8f;

            for (int i = 7; i < 13; i++)
            {
                panels[i].PauseAnimation(false, Quaternion.Euler(0, -60 * (i - 7), 0) * (-Vector3.right));
            }
        }

        if (ModuleLists.GetAltControl("ethereal") > 0.5f)
        {
            colorControl.targetColor = new Color(1, 0, 1);
            etherealEffect.SetActive(true);
            ethereal1Source.volume = 1;

            // Aiming shows culling layer bit 18 and hides bit 19. The else branch and
            // TurnOffEthereal do the reverse.
            Camera.main.cullingMask |= 1 << 18;
            Camera.main.cullingMask &= ~(1 << 19);

            if (ModuleLists.GetControl("ethereal") > 0.5f)
            {
                if (!etherealPressed || !MarbleUpgrades.instance.moduleUpgrades[8])
                {
                    etherealPosition = transform.position;
                }
            }

            // Stored after the anchor update, so with upgrade 8 the anchor freezes at the first
            // pressed step.
            etherealPressed = ModuleLists.GetControl("ethereal") > 0.5f;

            Vector3 flex = forward * rolldir * -controlX + right * controlZ;
            if (flex.magnitude > 1)
            {
                flex = flex.normalized;
            }

            Vector3 dir = flex * 2;
            // The ghost sits up to 2 units along the stick. A 0.2-radius sphere cast shortens it
            // to the hit distance plus 0.2 along the hit normal, keeping it out of walls.
            if (Physics.SphereCast(etherealPosition, 0.2f, dir, out RaycastHit hit, 2, ~4 & ~256 & ~2048 & ~524288))
            {
                dir = flex * hit.distance + hit.normal * 0.2f;
            }

            etherealBall.transform.position = etherealPosition + dir;


            if (ModuleLists.GetControl("ethereal") > 0.5f)
            {
                etherealBall.SetActive(true);
                ethereal2Source.volume = 1;
            }
            else
            {
                // Releasing the ethereal control while the ghost is shown moves the body there and
                // opens the 0.1 s velocity clamp window.
                if (etherealBall.activeSelf)
                {
                    rigidbody.position = etherealBall.transform.position;
                    highVelocityTimer = 0.1f;
                    camera.MakeABitLoose();
                    etherealTeleSource.Play();
                }

                etherealBall.SetActive(false);
                ethereal2Source.volume = 0;
            }
        }
        else
        {
            etherealEffect.SetActive(false);
            ethereal1Source.volume = 0;

            etherealBall.SetActive(false);
            ethereal2Source.volume = 0;

            Camera.main.cullingMask &= ~(1 << 18);
            Camera.main.cullingMask |= 1 << 19;
        }

        // usingRocket is true only when rocket thrust was applied this step.
        if (usingRocket)
        {
            flamethrower.Play(true);
            if (!flamethrowerSource.isPlaying)
            {
                flamethrowerSource.Play();
            }
        }
        else
        {
            flamethrower.Stop(true);
            if (flamethrowerSource.isPlaying)
            {
                flamethrowerSource.Stop();
            }
        }

        // Volume saturates at floatSoundT 0.5, reaching 0.6. Pitch runs from 0 to 2.
        hoverSource.volume = Mathf.Clamp01(floatSoundT * 2) * 0.6f;
        hoverSource.pitch = Mathf.Clamp01(floatSoundT) * 2;
        shadowSource.volume = ModuleLists.GetControl("shadow") * 0.2f;
        if (isUsingGlider)
        {
            // Volume is speed squared over 400, so it is full at a speed of 20.
            gliderSource.volume = Mathf.Clamp01(GetComponent<Rigidbody>().velocity.sqrMagnitude / 2 / 200);
        }
        else
        {
            gliderSource.volume = 0;
        }
    }

    /// <summary>
    /// Called by Invoke 0.1 s after a jump.
    /// </summary>
    private void EnableJump()
    {
        jumpDisabled = false;
    }

    /// <summary>
    /// Hit strength is the impulse along the first contact's normal. Volume is 0 below 3 and full
    /// at 13; pitch rises from 2 to 3 over 0 to 20. A bubble clip overrides a glue clip because it
    /// is checked last.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        float impulse = Vector3.Project(collision.impulse, collision.GetContact(0).normal).magnitude;


        SonicSurface surface = collision.collider.GetComponent<SonicSurface>();

        if (surface == null)
        {
            surface = GetComponent<SonicSurface>();
        }

        if (surface != null)
        {
            bounceSource.volume = Mathf.Clamp01((impulse - 3) / 10.0f);
            bounceSource.pitch = 2 + Mathf.Clamp01(impulse / 20.0f);

            AudioClip clip = surface.material.bounceSound;

            if (isGluey && surface.material.allowsGlue)
            {
                clip = glueBounce;
            }

            if (bubbleT > 0.5f)
            {
                clip = bounceBubble;
            }

            bounceSource.PlayOneShot(clip);

            //Whole ripple system is just for this click sound
            if (surface.isForceField)
            {
                GetComponent<UpdateGlassPos>().AddRipple(impulse);
            }
        }
    }

    /// <summary>
    /// Rolling sound uses sliding speed relative to the touched body. At speed 5, volume is 0.25
    /// and pitch 0.5. FixedUpdate mutes this source when there is no contact.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        SonicSurface surface = collision.collider.GetComponent<SonicSurface>();


        if (surface == null)
        {
            surface = GetComponent<SonicSurface>();
        }

        if (surface != null)
        {
            Vector3 velocity = GetComponent<Rigidbody>().velocity;

            Rigidbody otherBody = collision.collider.attachedRigidbody;
            Vector3 otherVelocity;
            if (otherBody != null)
            {
                Vector3 linVel = otherBody.velocity;
                Vector3 angVel = otherBody.angularVelocity;
                Vector3 objPos = otherBody.transform.position;
                Vector3 contactPos = transform.position;
                Vector3 offset = Vector3.Cross(angVel, contactPos - objPos);

                otherVelocity = linVel + offset;
            }
            else
            {
                otherVelocity = Vector3.zero;
            }

            Vector3 tangentVel = Vector3.ProjectOnPlane(velocity - otherVelocity, collision.GetContact(0).normal);
            float effectiveSlidingSpeed = tangentVel.magnitude;

            var audio = GetComponent<AudioSource>();

            //Modify audio source volume, then determine pitch and whether or not it's playing

            audio.volume = Mathf.Clamp01(Mathf.Pow(effectiveSlidingSpeed / 10, 2));
            audio.pitch = effectiveSlidingSpeed / 10;

            AudioClip clip = surface.material.rollingSound;

            if (isGluey && surface.material.allowsGlue)
            {
                clip = glueRoll;
            }

            if (bubbleT > 0.5f)
            {
                clip = rollingBubble;
            }

            audio.clip = clip;

            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
    }

    /// <summary>
    /// With upgrade 3 and temperature below 0.99, a lethal hit only adds 20 heat. Otherwise it
    /// spawns the exploding prefab, hides the ball, and plays the sound on the camera's source,
    /// since the ball's own sources go inactive with it.
    /// </summary>
    public void Explode(bool forceDie = false)
    {
        //The following code is first lines of Die() if I restructure the function
        if (!forceDie && MarbleUpgrades.instance.selfUpgrades[3] && MarbleTemperature.GetTemperature() < 0.99f)
        {
            MarbleTemperature.Heat(20f);

            return;
        }

        if (!forceDie && isInvincible)
        {
            return;
        }

        GameObject part = Instantiate(explodingPrefab);
        part.transform.position = transform.position;
        part.transform.rotation = transform.rotation;
        gameObject.SetActive(false);
        camera.GetComponent<AudioSource>().PlayOneShot(explodeSound);

        Die(forceDie);
    }

    /// <summary>
    /// The first hit after refilling only spends extraBubble. A later hit plays the pop if the
    /// bubble is visibly inflated, then keeps it deflated until release.
    /// </summary>
    public void PopBubble()
    {
        if (extraBubble)
        {
            extraBubble = false;

            return;
        }

        if (bubbleT > 0.5f)
        {
            bubbleSource.PlayOneShot(bubblePopClip);
        }

        bubblePopped = true;
    }

    /// <summary>
    /// The enabled check stops a second death during the 1.5 s before Respawn, and disabling halts
    /// FixedUpdate until then.
    /// </summary>
    public void Die(bool forceDie = false)
    {
        if (!forceDie && isInvincible)
        {
            return;
        }

        if (!enabled)
        {
            return;
        }

        GetComponent<GrapplePower>().StopGrappling();

        enabled = false;
        Invoke("Respawn", 1.5f);

        respawnVoices[rvI].StartAudioClip();
        rvI++;
        if (rvI >= respawnVoices.Length)
        {
            rvI = 0;
        }

        respawnCount++;
    }

    /// <summary>
    /// Resets any boss, drag and heat. If any portal is active, the hidden ball is handed to the
    /// portal network. Otherwise it is placed at the default spawn point, its velocities are zeroed
    /// and it is shown. Observers are notified in both cases.
    /// </summary>
    public void Respawn()
    {
        FactoryOutdoorManager manager = FindObjectOfType<FactoryOutdoorManager>();
        if (manager != null)
        {
            manager.ResetBoss();
        }

        GetComponent<Rigidbody>().drag = 0;
        MarbleTemperature.ResetHeat();
        enabled = true;

        bool portaling = false;
        PortalNetwork network = FindObjectOfType<PortalNetwork>();
        if (network != null)
        {
            foreach (PortalTrigger portal in network.portals)
            {
                if (portal.isActiveAndEnabled)
                {
                    portaling = true;
                    break;
                }
            }
        }

        if (portaling)
        {
            gameObject.SetActive(false);
            network.SetMarble(gameObject);
            network.UpdateNewPortal();
            network.StartPortaling();
        }
        else
        {
            camera.SetPortalOverlay(false);

            DefaultSpawnPoint point = FindObjectOfType<DefaultSpawnPoint>();
            if (point != null)
            {
                transform.position = point.transform.position;
                // Mathf.Atan2 of the spawn point's forward x and z gives its yaw in radians.
                camera.SetYawAndPitch(Mathf.Atan2(point.transform.forward.x, point.transform.forward.z), 0.45f);
            }

            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;


            gameObject.SetActive(true);
            camera.DisableOverride();
        }

        foreach (HasOnRespawn observer in respawnObservers)
        {
            observer.OnRespawn();
        }
    }

    /// <summary>
    /// Freezes the body and stops FixedUpdate. canControlLite is set true, so EnableControls
    /// restores input fully.
    /// </summary>
    public void DisableControls()
    {
        canControlLite = true;
        enabled = false;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        TurnOffEthereal();
    }

    /// <summary>
    /// Only zeroes stick input. Jump, blast and other module controls still run.
    /// </summary>
    public void DisableControlsLite()
    {
        canControlLite = false;
    }

    /// <summary>
    /// Same visual and audio reset as the non-aiming ethereal branch, for use while FixedUpdate is
    /// not running.
    /// </summary>
    public void TurnOffEthereal()
    {
        etherealEffect.SetActive(false);
        ethereal1Source.volume = 0;

        etherealBall.SetActive(false);
        ethereal2Source.volume = 0;

        Camera.main.cullingMask &= ~(1 << 18);
        Camera.main.cullingMask |= 1 << 19;
    }

    public void EnableControls()
    {
        canControlLite = true;
        enabled = true;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
    }


    public void RegisterRespawn(HasOnRespawn observer)
    {
        respawnObservers.Add(observer);
    }

    public void RegisterBlast(HasOnBlast observer)
    {
        blastObservers.Add(observer);
    }

    public void UnregisterBlast(HasOnBlast observer)
    {
        blastObservers.Remove(observer);
    }

    public bool IsUsingGun()
    {
        return isUsingGun;
    }

    public bool IsUsingGlider()
    {
        return isUsingGlider;
    }

    /// <summary>
    /// Skips the 0.2 s lockout and the ground-contact requirement for the next blast.
    /// </summary>
    public void InstantlyAllowBlast()
    {
        blastEnabled = true;
    }

    /// <summary>
    /// Both invincibility setters persist at once through PlayerPrefs.Save.
    /// </summary>
    public void TurnOffInvincibility()
    {
        isInvincible = false;
        PlayerPrefs.SetInt("Invincibility", 0);
        PlayerPrefs.Save();
    }

    public void TurnOnInvincibility()
    {
        isInvincible = true;
        PlayerPrefs.SetInt("Invincibility", 1);
        PlayerPrefs.Save();
    }

    public void SendInvincibilityMessage()
    {
        OneMessage.value = isInvincible ? "on" : "off";
    }

    public bool IsGluey()
    {
        return isGluey;
    }

    public float GetGlueTimer()
    {
        return glueTimer;
    }

    public void PlayTeleSound()
    {
        tunnelSource.Play();
    }

    /// <summary>
    /// The caller must repeat this at least every 0.1 s to keep the pull. dir is the pull
    /// direction, and pitch feeds the magnet sound.
    /// </summary>
    public void MakeMagnety(Vector3 dir, float pitch)
    {
        isMagnety = true;
        magnetTime = 0.1f;
        magnetNormal = -dir;
        magnetPitch = pitch;
    }

    public DynamoMusic GetDynamoMusic()
    {
        return dynamoMusic;
    }
}
