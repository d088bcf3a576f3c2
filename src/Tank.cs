/*
 * An enemy tank driven by four wheel colliders. Each physics step it looks at the first
 * Player-tagged object, chooses a state from line of sight, angle and distance, and then turns,
 * drives or fires. It explodes when struck from above by the player or a marble bullet, by any
 * marble blast, or when it falls below deathY, then awards an ion and removes itself. The exploded
 * flag is saved, loading true removes the tank silently, and the engine sound follows a smoothed
 * speed.
 */
using UnityEngine;

public class Tank : Saveable
{
    private enum TankState
    {
        SLEEPING,
        ADJUST_DISTANCE,
        ADJUST_ROTATION,
        FIRE
    }

    public WheelCollider frontLeftWheel;
    public WheelCollider frontRightWheel;
    public WheelCollider backLeftWheel;
    public WheelCollider backRightWheel;

    public GameObject explosionPrefab;

    public Transform bulletTransform;
    public GameObject bulletPrefab;

    private bool exploded = false;

    public AudioSource exploder;

    public AudioSource gunSound;

    private float pitch;

    public float deathY = -30;

    private TankState state = TankState.ADJUST_DISTANCE;

    private float shotTimer = 0.3f;

    private void FixedUpdate()
    {
        GetComponent<Rigidbody>().AddForce(Vector3.down * 20);

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        // With no player the tank does nothing, not even the fall check below.
        if (players.Length == 0) return;

        // Setting exploded first keeps this from running twice; a fall skips the explosion effect
        // and goes straight to removal.
        if (!exploded && transform.position.y < deathY)
        {
            exploded = true;
            GiveIonAndDestroy();
        }

        // Change position relative to TANK

        Vector3 diff = players[0].transform.position - bulletTransform.position;
        float dist = diff.magnitude;

        RaycastHit hit;
        // Sight holds only if a 15-unit ray toward the player hits something within 0.25 of the
        // player's distance, so anything in between, or a player more than about 15 units away,
        // sends the tank to sleep.
        bool trueDistance = Physics.Raycast(bulletTransform.position, diff, out hit, 15)
            && dist - hit.distance < 0.25f;

        Vector3 hDiff = Vector3.ProjectOnPlane(diff, Vector3.up);
        Vector3 myforward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        float angDist = Vector3.Angle(myforward, hDiff);
        // The cross product's dot with up is positive when the player is to the right, so angDist
        // is negative for right and positive for left; for example, a player 30 degrees right
        // gives -30.
        if (Vector3.Dot(Vector3.Cross(myforward, hDiff), Vector3.up) > 0)
        {
            angDist = -angDist;
        }

        // forDist is how far the player lies ahead beyond a 5-unit standoff; zero means exactly 5
        // units ahead.
        float forDist = Vector3.Dot(diff, transform.forward) - 5;


        // Order matters: no sight means sleep, aim within 5 degrees and distance within 1 unit
        // means fire, and otherwise the tank turns when the angle error is more than five times
        // the distance error; for example, angDist 20 and forDist 3 gives 20 > 15, so it rotates.
        if (!trueDistance)
        {
            state = TankState.SLEEPING;
        }
        else if (Mathf.Abs(angDist) < 5 && Mathf.Abs(forDist) < 1)
        {
            state = TankState.FIRE;
        }
        else if (Mathf.Abs(angDist) > Mathf.Abs(forDist) * 5)
        {
            state = TankState.ADJUST_ROTATION;
        }
        else
        {
            state = TankState.ADJUST_DISTANCE;
        }

        if (state == TankState.FIRE)
        {
            // The tank fires 0.3 s after entering FIRE and once per second after that; any other
            // state resets the wait to 0.3.
            shotTimer -= Time.deltaTime;
            if (shotTimer < 0)
            {
                gunSound.Play();
                GameObject bullet = Instantiate(bulletPrefab);
                bullet.transform.position = bulletTransform.position;
                // Bullet velocity is the horizontal offset times 6, so it has no vertical part and
                // grows with distance.
                bullet.GetComponent<Rigidbody>().velocity = hDiff * 6;
                shotTimer = 1;
            }
        }
        else
        {
            shotTimer = 0.3f;
        }

        float speed;
        switch (state)
        {
            case TankState.ADJUST_DISTANCE:
                // Torque keeps forDist's sign with a size of |0.5 + forDist|; forDist 3 gives 3.5
                // forward and -2 gives -1.5.
                frontLeftWheel.motorTorque = Mathf.Sign(forDist) * Mathf.Abs(0.5f + forDist);
                backLeftWheel.motorTorque = Mathf.Sign(forDist) * Mathf.Abs(0.5f + forDist);
                frontRightWheel.motorTorque = Mathf.Sign(forDist) * Mathf.Abs(0.5f + forDist);
                backRightWheel.motorTorque = Mathf.Sign(forDist) * Mathf.Abs(0.5f + forDist);
                speed = Mathf.Abs(0.5f + forDist) / 30;
                break;
            case TankState.ADJUST_ROTATION:
                // Turning powers one side only: negative angDist drives the left wheels and
                // positive drives the right, with torque equal to the angle in degrees.
                if (angDist < 0)
                {
                    frontLeftWheel.motorTorque = -angDist;
                    backLeftWheel.motorTorque = -angDist;
                    frontRightWheel.motorTorque = 0;
                    backRightWheel.motorTorque = 0;
                }
                else
                {
                    frontLeftWheel.motorTorque = 0;
                    backLeftWheel.motorTorque = 0;
                    frontRightWheel.motorTorque = angDist;
                    backRightWheel.motorTorque = angDist;
                }
                speed = Mathf.Abs(angDist / 30);
                break;
            default:
                frontLeftWheel.motorTorque = 0;
                backLeftWheel.motorTorque = 0;
                frontRightWheel.motorTorque = 0;
                backRightWheel.motorTorque = 0;
                speed = 0;
                break;
        }

        // A Lerp factor of deltaTime over the gap moves pitch about deltaTime toward speed each
        // step, and it lands on speed once the gap is smaller; for example, a gap of 0.5 with a
        // step of 0.02 moves it 0.02.
        pitch = Mathf.Lerp(pitch, speed, Time.deltaTime / Mathf.Abs(speed - pitch));
        // Pitch runs from 0.25 to 1.25, and volume follows the same clamped value.
        GetComponent<AudioSource>().pitch = Mathf.Clamp01(pitch) + 0.25f;
        GetComponent<AudioSource>().volume = Mathf.Clamp01(pitch);

    }

    private void OnCollisionEnter(Collision collision)
    {
        // Kaboom!

        if (exploded) return;

        Collider collider = collision.collider;

        if (collider.tag != "Player" &&
            collider.tag != "MarbleBullet" &&
            collider.tag != "MarbleBlast")
            return;

        // The player and marble bullets must be higher than a point half a unit up the tank's up
        // axis, so only hits from above count; a marble blast counts at any height.
        if (collider.transform.position.y < (transform.position + transform.up * 0.5f).y
            && collider.tag != "MarbleBlast")
            return;

        if (collider.attachedRigidbody != null)
        {
            // The hitter is pushed away from the tank with an impulse of ten times the offset
            // between their positions.
            collider.attachedRigidbody.AddForce((collider.transform.position - transform.position) * 10, ForceMode.Impulse);
        }

        exploded = true;

        Explode();
    }

    private void Explode()
    {
        exploder.Play();

        GetComponent<AudioSource>().Stop();

        GameObject explosion = Instantiate(explosionPrefab);
        explosion.transform.position = transform.position + transform.up * 1;

        // The ion award and removal wait 0.5 s after the explosion effect starts.
        Invoke("GiveIonAndDestroy", 0.5f);
    }

    private void GiveIonAndDestroy()
    {
        GetComponent<GivesIon>().GiveIon(transform.position + transform.up * 1);

        // Both removal paths create a DummyEnemySaver with this object's identifier before the
        // object is destroyed.
        DummyEnemySaver.Create(identifier);

        Destroy(gameObject);
    }

    public override string Save()
    {
        return exploded.ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            GetComponent<GivesIon>().GiveIonSilent();

            DummyEnemySaver.Create(identifier);

            Destroy(gameObject);
        }
    }
}
