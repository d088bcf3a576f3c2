/*
 * Drives one boss segment that spins about its axis at rotSpeed or, in tracking mode, turns toward
 * the marble while its turret pitches toward it. It fires a bullet after a full second aimed
 * within 1°. It dies when the marble hits its box collider, then slows and sinks its button.
 */
using UnityEngine;

public class TwystSegment : MonoBehaviour
{
    public Transform turret, button;
    bool activated = false;

    /// <summary>
    /// rotSpeed is in degrees per second; rotation is the yaw in degrees.
    /// </summary>
    float rotSpeed;
    float rotation;
    float turretRotation;
    public bool trackingMode;

    MarbleControl mc;

    float shootTimer = 0;

    public GameObject bulletPrefab;

    public bool dead = false;

    float deathT = 0;

    bool speedUpMode = false;

    public AudioSource oneShotSource;

    public AudioClip shootClip, dieClip;
    
    // Start is called before the first frame update
    void Start()
    {

        
    }

    void FixedUpdate()
    {

        float prevRotation = rotation;

        // Dead and not sped up: rotSpeed halves each second and the button sinks 0.15 over 0.25 s.
        // Once speedUpMode is set, dead segments return to the normal path below.
        if(dead && !speedUpMode) {
            rotSpeed = Mathf.Pow(.5f, Time.deltaTime) * rotSpeed;

            rotation += rotSpeed * Time.deltaTime;
            GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(90, rotation, 0));
            deathT += Time.deltaTime * 4;
            deathT = Mathf.Clamp01(deathT);
            button.localPosition = new Vector3(0, 5.0f, .9f - 0.15f * deathT);
            return;
        }

        if(mc == null) {
            mc = FindObjectOfType<MarbleControl>();
        }

        if(trackingMode) {
            Transform mcTrans = mc.transform;

            // Works in parent space; the yaw turn rate is three times |rotSpeed|, so a segment
            // rolled near zero speed tracks slowly.
            Vector3 diff = transform.parent.InverseTransformVector(mcTrans.position - transform.position);

            float yRot = Mathf.Atan2(diff.x, -diff.z) * Mathf.Rad2Deg;
            rotation = Mathf.MoveTowardsAngle(rotation, yRot, Mathf.Abs(rotSpeed) * 3 * Time.deltaTime);

            
            diff = transform.parent.InverseTransformVector(mcTrans.position - turret.position);
            float diffP = new Vector2(diff.x, diff.z).magnitude;

            float xRot = Mathf.Atan2(-diff.y, diffP) * Mathf.Rad2Deg;
            // Turret pitch is limited to -10..60° and turns at 90° per second.
            xRot = Mathf.Clamp(xRot, -10, 60);
            turretRotation = Mathf.MoveTowardsAngle(turretRotation, xRot, 90 * Time.deltaTime);

        } else {
            rotation += rotSpeed * Time.deltaTime;
            turretRotation = Mathf.MoveTowardsAngle(turretRotation, 0, 90 * Time.deltaTime);
        }

        // Pitch 1 at 30° per second of spin; the check skips the division when time is paused.
        if(Time.deltaTime > 0) GetComponent<AudioSource>().pitch = Mathf.Abs(rotation - prevRotation) / Time.deltaTime / 30;

        GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(90, rotation, 0));
        turret.localRotation = Quaternion.Euler(0, -90, turretRotation);

        // Shooting needs one continuous second aimed within 1°; leaving that cone resets the
        // count.
        if(Vector3.Angle(turret.up, mc.transform.position - turret.position) < 1) {
            shootTimer += Time.deltaTime;
            if(shootTimer >= 1) {
                shootTimer = 0;
                oneShotSource.PlayOneShot(shootClip);
                GameObject b = Instantiate(bulletPrefab);
                b.transform.position = turret.position + turret.up * 1;
                b.transform.rotation = Quaternion.LookRotation(turret.up);
                b.GetComponent<Rigidbody>().velocity = turret.up * 30;
                b.GetComponent<CyburBullet>().destSpeed = 30;
                b.GetComponent<CyburBullet>().acceleration = 5;
            }
        } else {
            shootTimer = 0;
        }
    }

    public void Activate() {
        if(activated) return;
        activated = true;
        // Spin speed is drawn from ±70° per second.
        rotSpeed = Random.Range(-70f, 70f);
    }

    public void ReRoll() {
        if(dead) return;
        rotSpeed = Random.Range(-70f, 70f);
    }

    public void ReRollDead() {
        // Unlike ReRoll this also rerolls dead segments, used when the death sequence starts.
        rotSpeed = Random.Range(-70f, 70f);
    }

    void OnCollisionEnter(Collision collision) {
        // Only a contact on this object's BoxCollider kills it; the marble is pushed out 15 units
        // per second sideways plus 4 along forward.
        if(collision.collider.GetComponent<MarbleControl>() != null && collision.contacts[0].thisCollider.GetComponent<BoxCollider>() != null) {
            if(dead) return;
            oneShotSource.PlayOneShot(dieClip);
            dead = true;

            Vector3 force = Vector3.ProjectOnPlane(collision.rigidbody.position - transform.position, transform.forward).normalized * 15 + transform.forward * 4;
            collision.rigidbody.AddForce(force, ForceMode.VelocityChange);

        }
    }

    public void SpeedUp() {
        speedUpMode = true;
        // Called every frame of the death sequence, so speed grows by 4^dt per call, about
        // fourfold per second.
        rotSpeed *= Mathf.Pow(4, Time.deltaTime);
    }

    public void ResetMe() {
        activated = false;
        // With rotSpeed 0 the segment stays still until Activate rolls a new speed.
        rotSpeed = 0;
        rotation = 0;
        turretRotation = 0;
        trackingMode = false;
        dead = false;
        deathT = 0;
        speedUpMode = false;
    }
}
