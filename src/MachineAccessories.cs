/*
 * Drives machine parts each frame from other transforms, plus a floor turret and a boss that walks
 * a hex grid. Several sync components read another transform's angle about an axis, count
 * wrap-arounds into a continuous angle and map it onto their own rotation, position or a material
 * value. Others stretch bars, swing wheels, slide pistons or lift platforms by fixed formulas. The
 * turret and the boss track the first object tagged Player, fire bullets along a raycast line, and
 * save whether they have been destroyed or are dying. The boss runs a four-phase walk cycle that
 * steps between pillar cells and picks its turn direction at the end of each step.
 */
using System.Collections.Generic;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.Experimental.GlobalIllumination;

public class OscillatorBar: MonoBehaviour {

    public Transform endpoint;
    public float length = 6;
    /// <summary>
    /// Cached once in Start so the facing axis stays fixed. Reading transform.forward each frame
    /// would feed back the rotation applied on the previous frame.
    /// </summary>
    private Vector3 myForward;

    // Start is called before the first frame update
    void Start() {
        myForward = transform.forward;
    }

    // Update is called once per frame
    void Update() {
        Vector3 diff = endpoint.position - transform.position;
        // Forward stays on the cached axis and local up points at the endpoint, so the bar's Y
        // axis aims along diff.
        transform.rotation = Quaternion.LookRotation(myForward, diff);
        // Only Y is stretched, so a bar modelled length units long along Y just reaches the
        // endpoint. For example, a distance of 3 with length 6 gives scale 0.5.
        transform.localScale = new Vector3(1, diff.magnitude / length, 1);
    }

}

public class OscillatingDrive: MonoBehaviour {

    public Transform oscillatingWheel;
    public float driveLength = 3;

    void Update() {
        //The drive rod is located a constant distance away.
        //The parent should be rotated on the Y axis (flat) so that the +Z points towards
        //the center to get the right angle.
        float ourAngle = transform.localEulerAngles.y * Mathf.Deg2Rad;
        // With driveLength 3, sin swinging between -1 and 1 gives 0.5*(-0.333±1), so the wheel
        // swings between about -0.667 rad (-38°) and 0.333 rad (19°). At ourAngle 0 it gives about
        // -0.003 rad.
        float theirAngle = 0.5f * (-1 / driveLength + Mathf.Sin(ourAngle + 1 / driveLength));

        //Set the wheel to the correct rotation
        oscillatingWheel.localEulerAngles = new Vector3(-90, theirAngle * Mathf.Rad2Deg, 0);
    }

}

public class DampedSync: MonoBehaviour {

    public Transform other;
    public Vector3 thisAxis = Vector3.forward;
    public Vector3 otherAxis = Vector3.up;
    public float ratio = -1;

    /// <summary>
    /// Counts whole turns of the other transform, so its wrapped angle can be unrolled into a
    /// continuous one.
    /// </summary>
    private int windings;
    private float offset;
    private float previousRotation;
    private Quaternion baseRotation;
    private float baseRotationValue;
    private float myRotationX;
    private float myRotationV;
    private bool seenRotation;

    void Start() {
        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        baseRotationValue = PhysicsMath.GetRotationAround(transform.localRotation, thisAxis);
        // Chosen so the first target equals this object's own starting angle. For example, with
        // other at 30, ratio -1 and this at 10, offset is 40 and the target is -30+40 = 10.
        offset = baseRotationValue - previousRotation * ratio;
        baseRotation = transform.localRotation;
    }

    void FixedUpdate() {
        float rot = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        // A jump of more than 180 degrees in one step is read as wrapping past zero, so the other
        // must turn less than 180 degrees per step for the count to stay right.
        if(rot - previousRotation > 180) {
            windings--;
        } else if(rot - previousRotation < -180) {
            windings++;
        }

        previousRotation = rot;

        // Continuous angle: if rot wraps from 350 to 10, windings becomes 1 and the unrolled value
        // is 370.
        float targetRotation = (rot + 360 * windings) * ratio + offset;

        // The first step snaps straight to the target with zero velocity, so the damper does not
        // swing in from zero.
        if(!seenRotation) {
            seenRotation = true;
            myRotationX = targetRotation;
            myRotationV = 0;
        } else {
            // Spring-damper with acceleration k*(target-x) - c*v. Velocity is updated first, then
            // position uses the new velocity. With k 0.5 and c 10, the poles of s²+10s+0.5 are
            // about -0.05 and -9.95, so it is heavily overdamped and lags with a time constant
            // near 20 seconds.
            float k = 0.5f;
            float c = 10;

            //oh boy some elementary 2nd order system shit
            float a = 0f;
            a += (targetRotation - myRotationX) * k;
            a -= myRotationV * c;
            myRotationV += a * Time.deltaTime;
            myRotationX += myRotationV * Time.deltaTime;
        }

        // The rotation is applied relative to the pose captured in Start, so myRotationX equal to
        // baseRotationValue reproduces that pose.
        transform.localRotation = baseRotation * Quaternion.AngleAxis(myRotationX - baseRotationValue, thisAxis);
    }

}

public class LinearSync: MonoBehaviour {

    public Transform other;
    public Vector3 thisAxis = Vector3.up;
    public Vector3 otherAxis = Vector3.right;
    public float ratio = 1;

    private float myInitialDot;
    private float theirInitialDot;

    void Start() {
        // Starting projections are stored so only displacement from the start is transferred, not
        // absolute position.
        myInitialDot = Vector3.Dot(transform.localPosition, thisAxis);
        theirInitialDot = Vector3.Dot(other.localPosition, otherAxis);
    }

    void Update() {
        // The other object's displacement along otherAxis since Start, scaled by ratio.
        float theirDot = (Vector3.Dot(other.localPosition, otherAxis) - theirInitialDot) * ratio;
        float myDot = myInitialDot + theirDot;
        // Keeps the components perpendicular to thisAxis and rebuilds the along-axis part so that
        // Dot(localPosition, thisAxis) equals myDot. Dividing by the axis's squared length handles
        // non-unit axes. For example, axis (0,2,0) and myDot 6 give 6/4*(0,2,0) = (0,3,0), whose
        // dot with the axis is 6.
        transform.localPosition = Vector3.ProjectOnPlane(transform.localPosition, thisAxis)
            + myDot / Vector3.Dot(thisAxis, thisAxis) * thisAxis;
    }

}

public class InversePistonDrive: MonoBehaviour {

    public Transform rodEnd;

    void Update() {
        // Only the rod end's depth along the parent's Z axis drives the angle.
        float x = transform.parent.InverseTransformPoint(rodEnd.position).z;
        // At x = 3, A = 2.5+1.5 = 4, so B is 0 and the angle is 0. At x = 5 A is also 4. At x = 4,
        // A = 3.875, B ≈ 0.992 and the angle is about 83 degrees.
        var A = 7.5f / x + x / 2;
        var B = Mathf.Sqrt(4 * 4 - A * A);

        transform.localRotation = Quaternion.Euler(-90, 0, Mathf.Asin(B) * Mathf.Rad2Deg);
    }
}

public class CentrifugeDoor: MonoBehaviour {

    private Quaternion prevRotation;
    private float rotSpeedAveraged;

    public Transform[] doorPieces;
    public Transform[] springs;

    void Start() {
        prevRotation = transform.rotation;
        rotSpeedAveraged = 0;
    }

    void Update() {
        // Angular speed in degrees per second, taken from this frame's change in world rotation.
        float deltaAngle = Quaternion.Angle(prevRotation, transform.rotation) / Time.deltaTime;
        if(Time.deltaTime > 0) {
            // Exponential smoothing at rate 5 per second. At 60 frames per second each frame moves
            // about 8% toward the new reading.
            float lerp = Time.deltaTime * 5;
            rotSpeedAveraged = Mathf.Lerp(rotSpeedAveraged, deltaAngle, lerp);
        }
        prevRotation = transform.rotation;

        // An averaged speed of 200 degrees per second fully opens the door; 100 gives t = 0.5.
        float t = Mathf.Clamp01(rotSpeedAveraged / 200);
        foreach(Transform piece in doorPieces) {
            // Each piece sits 0.4 forward in its parent and slides up to 2 units against its own
            // right axis. That axis is converted to parent space because localPosition is set in
            // that space.
            piece.localPosition = 0.4f * Vector3.forward - piece.parent.InverseTransformDirection(piece.right) * 2 * t;
        }
        foreach(Transform spring in springs) {
            // Springs shrink along X from full length at rest to zero width at t = 1.
            spring.localScale = new Vector3(1 - t, 1, 1);
        }
    }
}

public class EscapementWheel: MonoBehaviour {

    public Pendulum pendulum;

    void Update() {
        //This will go in a weird range from -1 to infinity
        float x = (pendulum.GetPendulumT() - 0.25f) * 2;
        // Whole part plus the square of the fractional part, so each unit of x advances one tooth
        // with an eased start. For example, x = 1.5 gives 1.25, and each unit is 360/16 = 22.5
        // degrees.
        float a = Mathf.Floor(x) + Mathf.Pow(x - Mathf.Floor(x), 2);
        transform.localRotation = Quaternion.Euler(-90f, 0f, 360f / 16 * a);
    }

}

public class PaddleSpring: MonoBehaviour {

    private Rigidbody rb;
    private float angleY;
    private new AudioSource audio;
    private int half;

    void Start() {
        rb = GetComponent<Rigidbody>();
        // 0.8π rad/s caps the spin at 0.4 revolutions per second.
        rb.maxAngularVelocity = 0.8f * Mathf.PI;
        audio = GetComponent<AudioSource>();
        half = 1;
    }

    void FixedUpdate() {
        // Angular speed about Y converted to revolutions per second. angleY integrates it into
        // turns wound.
        float speed = rb.angularVelocity.y / 2 / Mathf.PI;
        angleY += speed * Time.deltaTime;
        // Restoring torque grows with turns wound. Extra stiffness is added past 3.95 turns, and a
        // very stiff push acts below 0 to hold the stop at zero.
        rb.AddTorque(new Vector3(0, -angleY * 1.3f, 0));
        if(angleY > 3.95f) {
            rb.AddTorque(new Vector3(0, -angleY * 3.7f, 0));
        }
        if(angleY < 0) {
            rb.AddTorque(new Vector3(0, -angleY * 200f, 0));
        }
        // At the capped unwinding speed of -0.4 rev/s the pitch is exactly 1. Higher unwinding
        // speeds raise the pitch.
        audio.pitch = speed / -0.4f;
        if(speed < 0 && !audio.isPlaying) {
            // Start sample from seconds = (4 - angleY + 4*half) * 2.5 at 44100 samples per second.
            // For example, angleY 4 with half 1 gives 10 s, or 441000 samples.
            int idealSample = Mathf.FloorToInt((4 - angleY + 4 * half) * 2.5f * 44100);
            if(idealSample < 837900 || half == 0) {
                // half is flipped before playing, and the start sample is recomputed with the new
                // value. Each flip shifts the start by 4*2.5 = 10 seconds of audio.
                half = 1 - half;
                audio.Play();
                audio.timeSamples = Mathf.FloorToInt((4 - angleY + 4 * half) * 2.5f * 44100);
            }
        }
        // Sound stops as soon as the paddle is no longer unwinding.
        if(speed >= 0 && audio.isPlaying) {
            audio.Stop();
        }
    }
}

public class MainspringSync: MonoBehaviour {

    public Transform other;
    public Vector3 otherAxis = Vector3.up;
    private int windings;
    private float offset;
    private float previousRotation;
    private new Renderer renderer;

    void Start() {
        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        // Starts the unrolled angle at zero turns.
        offset = -previousRotation;
        renderer = GetComponent<Renderer>();
    }

    void Update() {
        float rot = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        if(rot - previousRotation > 180) {
            windings--;
        } else if(rot - previousRotation < -180) {
            windings++;
        }

        previousRotation = rot;

        // Continuous degrees since Start. One wrap plus 90 degrees gives 450, or 1.25 turns for
        // the shader.
        float targetRotation = (rot + 360 * windings) + offset;

        var rend = renderer;
        for(int i = 0; i < rend.materials.Length; i++) {
            rend.materials[i].SetFloat("_NumTurns", targetRotation / 360);
        }
    }
}

public class GenevaSync: MonoBehaviour {

    public Transform other;
    public Vector3 thisAxis = Vector3.forward;
    public Vector3 otherAxis = Vector3.up;

    private int windings;
    private float offset;
    private float previousRotation;
    private Quaternion baseRotation;
    private float baseRotationValue;

    /// <summary>
    /// Splits t into the nearest multiple of 60 (rev) and a remainder x between -30 and 30. The
    /// output rests at rev*60 ± 30 while |x| &gt; 10 and sweeps between them while |x| ≤ 10, so 20
    /// degrees of input move the output 60. At x = 10, p = tan 30°, and the formula gives exactly
    /// 30, meeting the dwell value. At x = 0 it gives 0.
    /// </summary>
    private float GenevaSigmoid(float t) {
        //Imagine you've got a series of rings going down at certain angles
        //Their radius is 24 (Geneva gearing, x scaled by pi/2)
        //And in degrees
        float rev = Mathf.Round(t / 60);
        float x = t - rev * 60;

        float sig;
        if(x < -10) {
            sig = -30;
        } else if(x > 10) {
            sig = 30;
        } else {
            float p = Mathf.Tan(x * Mathf.PI / 180 * 3);
            // p == 0 is handled separately because the 1/p term would otherwise divide by zero at
            // x = 0.
            sig = p == 0 ? 0 : -(360 / Mathf.PI) * Mathf.Atan((3 * p + 1 / p * (1 - Mathf.Sqrt((9 * p * p + 1) * (p * p + 1)))) * 0.5f);
        }

        return sig + rev * 60;
    }

    void Start() {
        previousRotation = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);
        baseRotationValue = PhysicsMath.GetRotationAround(transform.localRotation, thisAxis);
        // Makes the target before GenevaSigmoid equal this object's starting angle.
        offset = baseRotationValue + previousRotation / 6;
        baseRotation = transform.localRotation;
    }

    void Update() {
        float rot = PhysicsMath.GetRotationAround(other.localRotation, otherAxis);

        if(rot - previousRotation > 180) {
            windings--;
        } else if(rot - previousRotation < -180) {
            windings++;
        }

        previousRotation = rot;

        // A sixth of the driver's continuous rotation, reversed. One full driver turn is 60 input
        // units, which is one indexed step after the sigmoid.
        float targetRotation = -(rot + 360 * windings) / 6 + offset;
        targetRotation = GenevaSigmoid(targetRotation);

        transform.localRotation = baseRotation * Quaternion.AngleAxis(targetRotation - baseRotationValue, thisAxis);
    }
}

public class BumpedPiston: MonoBehaviour {

    public Transform drivingPiston;
    public float offset = 2.2f;
    public float minZ = -5;

    void Update() {
        // The driving piston's position is taken in this object's parent space so the Z values
        // compare directly.
        Vector3 driveInOurSpace = transform.parent.InverseTransformPoint(drivingPiston.position);
        // Follows the driver's Z plus offset, never below minZ, and keeps X and Y unchanged.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,
            Mathf.Max(minZ, offset + driveInOurSpace.z));
    }

}

public class CamPlatform: MonoBehaviour {

    public Transform other;
    public Vector3 otherAxis = Vector3.up;
    public float offset;

    private Rigidbody rb;
    private float baseY;

    void Start() {
        // baseY is the starting world height. The platform then moves between baseY-1 and baseY+1.
        baseY = transform.position.y;
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate() {
        float theta = PhysicsMath.GetRotationAround(other.localRotation, otherAxis) - offset;
        // Height follows the cosine of the driver's angle less offset. It is highest at an angle
        // of offset and lowest 180 degrees later. MovePosition keeps the motion inside the physics
        // step.
        rb.MovePosition(new Vector3(transform.position.x,
            baseY + Mathf.Cos(theta * Mathf.Deg2Rad), transform.position.z));
    }

}

public class FloorTurret: Saveable {

    public Transform gun;
    public GameObject bulletPrefab;
    public GameObject explosionPrefab;
    public AudioSource shootSource;
    public AudioSource exploder;
    private Rigidbody rb;
    private float fastTime;
    private int spinDir;
    private bool exploding;
    private float gunCooldown;
    private float gunFocus;

    void Start() {
        rb = GetComponent<Rigidbody>();
        // Raised so spinning can pass the 6 rad/s threshold used below.
        rb.maxAngularVelocity = 100;
    }

    void FixedUpdate() {
        GetComponent<AudioSource>().pitch = rb.angularVelocity.magnitude / 4;
        gunCooldown -= Time.deltaTime;
        // Spinning faster than 6 rad/s for more than one second in a row calls Explode. Any slower
        // step resets the timer.
        if(rb.angularVelocity.magnitude > 6) {
            fastTime += Time.deltaTime;
            if(fastTime > 1) {
                Explode();
            }
        } else {
            fastTime = 0;
        }
        var marbles = GameObject.FindGameObjectsWithTag("Player");
        if(marbles.Length > 0) {
            // Marble direction is flattened onto the plane normal to forward, so the signed angle
            // measures only yaw error around forward.
            Vector3 toMarble = Vector3.ProjectOnPlane(marbles[0].transform.position - rb.position, transform.forward);
            float error = Vector3.SignedAngle(-transform.up, toMarble, transform.forward);
            // Proportional-derivative yaw control, 0.1 per degree of error with damping 3 on Y
            // angular velocity. It is applied as acceleration, so mass does not change the
            // response.
            float torque = 0.1f * error - 3 * rb.angularVelocity.y;
            rb.AddTorque(Vector3.up * torque, ForceMode.Acceleration);

            Vector3 toMarbleGun = Vector3.ProjectOnPlane(marbles[0].transform.position - gun.position, gun.parent.right);
            // The aim angle is clamped to 30–150 and then offset by -90, so barrel pitch stays
            // between -60 and 60 degrees.
            float gunAim = Mathf.Clamp(Vector3.Angle(transform.forward, toMarbleGun), 30, 150);
            gun.localEulerAngles = new Vector3(gunAim - 90, 0, 0);

            // Focus builds only while the cooldown has run out and the ray from just past the
            // muzzle hits the marble itself. Holding it for more than 0.5 seconds fires one bullet
            // at 50 units per second and starts a 0.5 second cooldown.
            if(gunCooldown < 0) {
                if(Physics.Raycast(gun.position - gun.up * 0.8f, -gun.up, out var hit)) {
                    if(hit.collider.gameObject == marbles[0]) {
                        gunFocus += Time.deltaTime;
                        if(gunFocus > 0.5f) {
                            shootSource.Play();
                            var bullet = Instantiate(bulletPrefab);
                            bullet.transform.position = gun.position - gun.up;
                            bullet.transform.rotation = Quaternion.LookRotation(-gun.up);
                            bullet.GetComponent<Rigidbody>().velocity = -gun.up * 50;
                            gunCooldown = 0.5f;
                            gunFocus = 0;
                        }
                    } else {
                        gunFocus = 0;
                    }
                } else {
                    gunFocus = 0;
                }
            }
        }
    }

    private void Explode() {
        // FixedUpdate keeps calling Explode while the turret spins fast, so this flag keeps it to
        // a single explosion.
        if(exploding) return;
        exploding = true;
        exploder.Play();
        GetComponent<AudioSource>().Stop();
        Instantiate(explosionPrefab).transform.position = transform.position + transform.up * 1;
        // Invoke finds the method by its string name, so renaming GiveIonAndDestroy would stop it
        // being called.
        Invoke("GiveIonAndDestroy", 0.5f);
    }

    private void GiveIonAndDestroy() {
        GetComponent<GivesIon>().GiveIon(transform.position + transform.up * 1);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    public override string Save() {
        // The save data is just "True" or "False" for whether the turret has exploded.
        return exploding.ToString();
    }

    public override void Load(string saveData) {
        // bool.Parse throws on text other than true or false, so saveData must be what Save
        // produced. A saved explosion removes the turret with the silent ion grant instead of
        // effects.
        if(bool.Parse(saveData)) {
            exploding = true;
            GetComponent<GivesIon>().GiveIonSilent();
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }
    }

}

public class Kronkar: Saveable, HasOnRespawn {

    public Transform body;
    public Transform leftArm;
    public Transform rightArm;
    public Transform leftClaw;
    public Transform rightClaw;
    public Transform gunDome;
    public Transform gunBarrel;
    public GameObject bulletPrefab;
    public List<Rigidbody> cells;
    public LightningMeshGeneration lightning;
    public Transform lava;
    public GameObject forceField;
    public Cutscene cutscene;
    public Cutscene deathCutscene;
    public AudioSource bossMusic;
    public GameObject ionCellPrefab;
    public GameObject corePrefab;
    public GameObject explosion;

    private const float SQRT3 = 1.7320508f;
    private bool registered;
    private float globalMovementTimeMultiplier = 2;
    /// <summary>
    /// Pillars use cube coordinates whose three parts sum to zero. The start pair differs by
    /// (1,0,-1), which is direction 0, so the two agree with direction60 = 0.
    /// </summary>
    private Vector3Int leftPillar = new Vector3Int(-1, 1, 0);
    private Vector3Int rightPillar = new Vector3Int(0, 1, -1);
    private int direction60 = 0;
    private int rotDirection = -1;
    private bool anchorIsRight = false;
    private bool activated = false;
    private float addedDegrees = 0;
    private float leftClawDegrees = 0;
    private float rightClawDegrees = 0;
    private float contraction = 0;
    private int walkStep = 0;
    private float walkStepT = 0;
    private float cannonTimer = 0;
    private float lavaT = 0;
    private int cellZap = 0;
    private float deathT = 0;
    private bool dying = false;
    private List<Vector3> initialCellPositions;
    private List<Quaternion> initialCellRotations;

    /// <summary>
    /// Accepts cells within 2 steps of the origin, 19 cells, except (1,-2,1), leaving 18 walkable
    /// pillars. Coordinates that do not sum to zero are rejected.
    /// </summary>
    private bool IsTrunk(Vector3Int abc) {
        if(abc.x + abc.y + abc.z != 0) {
            Debug.LogError("ABC coordinates don't add to 0, what happened?");
            return false;
        }
        if(abc.x < -2) return false;
        if(abc.x > 2) return false;
        if(abc.y < -2) return false;
        if(abc.y > 2) return false;
        if(abc.z < -2) return false;
        if(abc.z > 2) return false;
        if(abc.x == 1 && abc.z == 1) return false; //Special case
        return true;
    }

    private Vector3 ABCtoXYZ(Vector3Int abc) {
        if(abc.x + abc.y + abc.z != 0) {
            Debug.LogError("ABC coordinates don't add to 0, what happened?");
        }
        // a moves 16 along X, and b moves 16 at 60 degrees, giving (8, 0, 8√3). For example,
        // (-1,1,0) maps to (-8, 0, 13.86).
        return new Vector3(16 * abc.x + 8 * abc.y, 0, SQRT3 * 8 * abc.y);
    }

    /// <summary>
    /// Index k is the neighbour step pointing 60k degrees from +X in the XZ plane. A single wrap
    /// handles inputs from -6 to 11, which covers the ±1 offsets used in Update.
    /// </summary>
    Vector3Int GetDifference(int dir60) {
        if(dir60 > 5) dir60 -= 6;
        if(dir60 < 0) dir60 += 6;
        switch(dir60) {
        case 0: return new Vector3Int(1, 0, -1);
        case 1: return new Vector3Int(0, 1, -1);
        case 2: return new Vector3Int(-1, 1, 0);
        case 3: return new Vector3Int(-1, 0, 1);
        case 4: return new Vector3Int(0, -1, 1);
        case 5: return new Vector3Int(1, -1, 0);
        default:
            Debug.LogError("Direction not in range 0-5!");
            return new Vector3Int(1, 0, -1);
        }
    }

    /// <summary>
    /// Only the anchor pillar is stored reliably. The other end is the anchor plus or minus the
    /// current direction step, since the left-to-right vector is always GetDifference(direction60).
    /// </summary>
    Vector3Int GetRightPillar() {
        if(anchorIsRight) return rightPillar;
        return leftPillar + GetDifference(direction60);
    }

    Vector3Int GetLeftPillar() {
        if(!anchorIsRight) return leftPillar;
        return rightPillar - GetDifference(direction60);
    }

    /// <summary>
    /// Cells that are still kinematic count as attached. With none left the boss starts dying, and
    /// the cutscene starts only on the first such call.
    /// </summary>
    private void PickCell() {
        var validIndices = new List<int>();
        for(int i = 0; i < cells.Count; i++) {
            if(cells[i].isKinematic) {
                validIndices.Add(i);
            }
        }
        if(validIndices.Count == 0) {
            lava.gameObject.SetActive(false);
            lavaT = 0;
            cellZap = -1;
            if(!dying) {
                bossMusic.Stop();
                deathCutscene.StartCutscene();
            }
            dying = true;
        } else {
            // Random.value can return 1, and the 0.9999 factor keeps the index below Count. With 3
            // cells, 1.0 gives floor(2.9997) = 2.
            cellZap = validIndices[Mathf.FloorToInt(Random.value * 0.9999f * validIndices.Count)];
        }

        // Lava appears once fewer than five cells remain, unless the boss is already dying.
        if(validIndices.Count < 5 && !dying) {
            lava.gameObject.SetActive(true);
        }
    }

    void Start() {
        initialCellPositions = new List<Vector3>();
        initialCellRotations = new List<Quaternion>();
        // Starting cell poses are kept so OnRespawn can put detached cells back.
        for(int i = 0; i < cells.Count; i++) {
            initialCellPositions.Add(cells[i].position);
            initialCellRotations.Add(cells[i].rotation);
        }
    }

    void Update() {
        // Registration is retried every frame until a MarbleControl exists.
        if(!registered) {
            var marbleControl = FindObjectOfType<MarbleControl>();
            if(marbleControl != null) {
                marbleControl.RegisterRespawn(this);
                registered = true;
            }
        }

        if(lava.gameObject.activeInHierarchy) {
            // Lava rises one unit per second and stops at 3.5.
            lavaT += Time.deltaTime;
            if(lavaT > 3.5f) lavaT = 3.5f;
            lava.localPosition = Vector3.up * lavaT;
        }

        // A zapped cell that has stopped being kinematic has been knocked loose, so a new target
        // is chosen.
        if(cellZap >= 0 && !cells[cellZap].isKinematic) {
            PickCell();
        }

        if(cellZap >= 0 && activated) {
            lightning.set_points(cells[cellZap].position, body.position);
        } else {
            lightning.set_points(Vector3.zero, Vector3.zero);
        }

        var players = GameObject.FindGameObjectsWithTag("Player");

        if(dying) {
            deathT += Time.deltaTime;
        }

        // The speed multiplier falls from 2 to 0 over 4 seconds of dying; at deathT 2 it is 1.
        globalMovementTimeMultiplier = Mathf.Clamp(2 - deathT * 0.5f, 0, 100);

        if(deathT > 4) {
            // Ion cells are spawned only when the saved boss ion count is 0, and the count is set
            // to 200 first. The eight cells fly to a ring of radius 10 at 45-degree steps.
            if(BossFlagSaving.GetBossIons() == 0) {
                BossFlagSaving.SetBossIons(200);
                for(int i = 0; i < 8; i++) {
                    GameObject cell = Instantiate(ionCellPrefab, body.position, Quaternion.identity);
                    cell.GetComponentInChildren<IonCell>().notInSaveFile = true;
                    cell.AddComponent<FlyToPoint>().targetPosition = new Vector3(
                        10 * Mathf.Cos(Mathf.PI / 180 * 45 * i),
                        273,
                        10 * Mathf.Sin(Mathf.PI / 180 * 45 * i));
                }
            }
            GameObject core = Instantiate(corePrefab, body.position, Quaternion.identity);
            core.AddComponent<FlyToPoint>().targetPosition = new Vector3(0, 272.5f, -5f);
            Instantiate(explosion, body.position, body.rotation);
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }

        var audio = body.GetComponent<AudioSource>();
        if(activated) {
            float pitch = 1.3f;
            if(walkStep == 0 || walkStep == 2) {
                pitch = 1.6f;
            }
            // Hum pitch is 1.6 while the arms contract or extend and 1.3 while turning. It then
            // scales down to 0 over 4 seconds of dying.
            pitch *= (4 - deathT) / 4;
            audio.pitch = pitch;
            if(!audio.isPlaying) {
                audio.Play();
            }
        } else {
            if(audio.isPlaying) {
                audio.Stop();
            }
        }

        // Walk cycle: 0 contracts the arms, 1 swings the body 60 degrees around the anchor pillar,
        // 2 extends the arms, and 3 unwinds the anchored claw. Progress advances only while
        // activated. At multiplier 2, phases 0 and 2 take 0.25 s and phases 1 and 3 take 0.5 s.
        switch(walkStep) {
        case 0:
            contraction = walkStepT;
            if(activated) {
                walkStepT += Time.deltaTime * 2 * globalMovementTimeMultiplier;
            }
            if(walkStepT >= 1) {
                contraction = 1;
                walkStep = 1;
                walkStepT = 0;
            }
            break;
        case 1:
            addedDegrees = 60f * rotDirection * walkStepT;
            // The anchored claw counter-rotates by the swing angle, so it stays still on its
            // pillar while the body turns.
            if(anchorIsRight) {
                rightClawDegrees = -addedDegrees;
            } else {
                leftClawDegrees = -addedDegrees;
            }
            if(activated) {
                walkStepT += Time.deltaTime * globalMovementTimeMultiplier;
            }
            if(walkStepT >= 1) {
                addedDegrees = 60f * rotDirection;
                if(anchorIsRight) {
                    rightClawDegrees = -addedDegrees;
                } else {
                    leftClawDegrees = -addedDegrees;
                }

                walkStep = 2;
                walkStepT = 0;
            }
            break;
        case 2:
            contraction = 1 - walkStepT;
            if(activated) {
                walkStepT += Time.deltaTime * 2 * globalMovementTimeMultiplier;
            }
            if(walkStepT >= 1) {
                contraction = 0;
                walkStep = 3;
                walkStepT = 0;
            }
            break;
        case 3:
            if(anchorIsRight) {
                rightClawDegrees = -60f * rotDirection * (1 - walkStepT);
            } else {
                leftClawDegrees = -60f * rotDirection * (1 - walkStepT);
            }
            if(activated) {
                walkStepT += Time.deltaTime * globalMovementTimeMultiplier;
            }
            if(walkStepT >= 1) {
                rightClawDegrees = 0;
                leftClawDegrees = 0;
                walkStep = 0;
                walkStepT = 0;
                addedDegrees = 0;
                // direction60 is advanced before the pillars are recomputed, so the free end lands
                // one step from the anchor along the new direction. The anchor flag flips only
                // after both pillars are stored.
                direction60 += rotDirection;
                if(direction60 > 5) {
                    direction60 -= 6;
                }
                if(direction60 < 0) {
                    direction60 += 6;
                }
                leftPillar = GetLeftPillar();
                rightPillar = GetRightPillar();
                anchorIsRight = !anchorIsRight;

                // c is the new anchor. ccw and cw are the cells the free end would reach by
                // turning +1 or -1; they are subtracted when the anchor is the right end.
                Vector3Int c = leftPillar;
                if(anchorIsRight) {
                    c = rightPillar;
                }

                Vector3Int ccw = c + GetDifference(direction60 + 1);
                if(anchorIsRight) {
                    ccw = c - GetDifference(direction60 + 1);
                }
                Vector3Int cw = c + GetDifference(direction60 - 1);
                if(anchorIsRight) {
                    cw = c - GetDifference(direction60 - 1);
                }
                // A turn that would put the free end off the trunk is ruled out first. The player
                // is considered only when both turns are valid.
                if(!IsTrunk(ccw)) {
                    rotDirection = -1;
                } else if(!IsTrunk(cw)) {
                    rotDirection = 1;
                } else if(players.Length > 0) {
                    Vector3Int contractDir = c + GetDifference(direction60);
                    if(anchorIsRight) {
                        contractDir = c - GetDifference(direction60);
                    }
                    // Each candidate cell's offset from the free end's current cell is scored by
                    // its dot product with the direction to the player, and the higher score wins.
                    Vector3 a = ABCtoXYZ(contractDir);
                    Vector3 bCCW = ABCtoXYZ(ccw);
                    Vector3 bCW = ABCtoXYZ(cw);
                    Vector3 toCCW = bCCW - a;
                    Vector3 toCW = bCW - a;
                    Vector3 toPlayer = players[0].transform.position - body.position;
                    float ccwScore = Vector3.Dot(toCCW, toPlayer);
                    float cwScore = Vector3.Dot(toCW, toPlayer);
                    if(ccwScore > cwScore) {
                        rotDirection = 1;
                    } else {
                        rotDirection = -1;
                    }
                } else {
                    // With no player present, the turn is a coin flip.
                    rotDirection = 1;
                    if(Random.value < 0.5f) {
                        rotDirection = -1;
                    }
                }

                PickCell();

            }
            break;
        }

        Vector3 pillarXYZ;
        if(anchorIsRight) {
            pillarXYZ = ABCtoXYZ(GetRightPillar());
        } else {
            pillarXYZ = ABCtoXYZ(GetLeftPillar());
        }

        float angleSansClaw = 60 * direction60 + addedDegrees;
        // The body sits 8 units from the anchor along the current angle, half the 16-unit pillar
        // spacing. Contraction 1 pulls it in to 6, matching the arms below, so the anchored arm
        // stays on its pillar.
        Vector3 vecSansClaw = new Vector3(Mathf.Cos(Mathf.Deg2Rad * angleSansClaw), 0, Mathf.Sin(Mathf.Deg2Rad * angleSansClaw)) * (8 - contraction * 2);
        Vector3 pos;
        if(anchorIsRight) {
            pos = pillarXYZ - vecSansClaw;
        } else {
            pos = pillarXYZ + vecSansClaw;
        }

        body.localPosition = pos;
        body.localEulerAngles = new Vector3(-90, 0, -angleSansClaw);
        leftArm.localPosition = new Vector3(-8 + contraction * 2, 0, 0);
        rightArm.localPosition = new Vector3(8 - contraction * 2, 0, 0);
        leftClaw.localEulerAngles = new Vector3(0, 0, -leftClawDegrees);
        rightClaw.localEulerAngles = new Vector3(0, 0, -rightClawDegrees);

        if(players.Length > 0 && activated) {

            Vector3 playerPosition = players[0].transform.position;
            Vector3 position = gunDome.position;
            Vector3 towards = playerPosition - position;
            // Yaw is taken from the XZ direction to the player. Pitch is measured from vertical
            // and capped at 75 degrees.
            float yaw = Mathf.Atan2(towards.z, towards.x) * Mathf.Rad2Deg;
            gunDome.rotation = Quaternion.Euler(-90, 0, 90 - yaw);

            float pitch = Mathf.Atan2(Mathf.Sqrt(towards.z * towards.z + towards.x * towards.x), towards.y) * Mathf.Rad2Deg;
            gunBarrel.localRotation = Quaternion.Euler(Mathf.Min(75, pitch), 0, 0);

            // The charge builds only while the barrel ray hits the player's rigidbody. The first
            // shot comes after 2 seconds, and resetting to 1.9 then fires every 0.1 seconds while
            // the line holds. Losing sight resets it to 0.
            if(Physics.Raycast(gunBarrel.position + gunBarrel.forward * 0.5f, gunBarrel.forward, out RaycastHit rh)
                && rh.rigidbody == players[0].GetComponent<Rigidbody>()) {
                cannonTimer += Time.deltaTime;
                if(cannonTimer > 2) {
                    cannonTimer = 1.9f;
                    gunBarrel.GetComponent<AudioSource>().Play();
                    var bullet = Instantiate(bulletPrefab);
                    bullet.transform.position = gunBarrel.position + gunBarrel.forward * 1;
                    bullet.transform.rotation = Quaternion.LookRotation(gunBarrel.forward);
                    bullet.GetComponent<Rigidbody>().velocity = gunBarrel.forward * 50;
                }
            } else {
                cannonTimer = 0;
            }
        }
    }

    /// <summary>
    /// Restores the pillars, walk phase, claws, lava and every cell to the values set at Start, and
    /// makes the boss wait for Activate again.
    /// </summary>
    public void OnRespawn() {
        activated = false;
        lava.gameObject.SetActive(false);
        lavaT = 0;
        addedDegrees = 0;
        leftClawDegrees = 0;
        rightClawDegrees = 0;
        contraction = 0;
        walkStep = 0;
        walkStepT = 0;
        rotDirection = -1;
        cannonTimer = 0;
        // Cell 0 is targeted again after respawn, since all cells are kinematic.
        cellZap = 0;
        leftPillar = new Vector3Int(-1, 1, 0);
        rightPillar = new Vector3Int(0, 1, -1);
        direction60 = 0;
        anchorIsRight = false;
        for(int i = 0; i < cells.Count; i++) {
            cells[i].isKinematic = true;
            cells[i].position = initialCellPositions[i];
            cells[i].rotation = initialCellRotations[i];
            cells[i].velocity = Vector3.zero;
            cells[i].angularVelocity = Vector3.zero;
        }
        forceField.SetActive(false);
        bossMusic.Stop();
    }

    public void Activate() {
        // We want to ensure that we don't go back in time, so it can never go from true to false.
        if(activated) return;

        activated = true;
        GetComponent<DelayShowTitle>().ShowTitle();
        cutscene.StartCutscene();
        forceField.SetActive(true);
        bossMusic.Play();
    }

    public override string Save() {
        // Saves whether the boss has started dying, as "True" or "False".
        return dying.ToString();
    }

    public override void Load(string saveData) {
        bool.Parse(saveData);
    }
}
