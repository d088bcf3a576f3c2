/*
 * Chases the player's marble while it can see it resting on a surface, turning and sliding toward
 * it. Losing the ground under itself turns it into a free physics body that explodes a second
 * later. The explosion plays a sound, spawns an effect, then grants an ion, calls
 * DummyEnemySaver.Create and destroys the object; the exploded flag is saved.
 */
using UnityEngine;

public class Pusher : Saveable, CanTestIfExploded
{
    public Renderer eye;
    public Material cyan;
    public Material red;

    public GameObject explosionPrefab;

    public AudioSource exploder;

    private bool isTouchingRocketedMarble;
    private bool isFalling;

    private Rigidbody rigidbody;

    private bool exploded;

    private bool sawPlayer;

    private void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (exploded)
        {
            return;
        }

        bool look = false;

        GameObject[] marbles = GameObject.FindGameObjectsWithTag("Player");
        if (!isFalling && marbles.Length != 0)
        {
            Vector3 eyePosition = transform.TransformPoint(new Vector3(0.0f, 0.1f, 1.7f));
            Vector3 marblePosition = marbles[0].transform.position;
            RaycastHit hit;
            // Sees the marble only if the first hit within 10 units of the eye point is the
            // marble's rigidbody and a 0.7-unit downward ray from the marble hits something.
            if (Physics.Raycast(eyePosition, marblePosition - eyePosition, out hit, 10.0f)
                && hit.rigidbody == marbles[0].GetComponent<Rigidbody>()
                && Physics.Raycast(hit.rigidbody.position, Vector3.down, 0.7f))
            {
                if (!sawPlayer)
                {
                    eye.GetComponent<AudioSource>().Play();
                }
                look = true;
                
                // Forward is world up and up points from the marble to the eye, so the negative up
                // axis faces the marble horizontally, the way the move below goes.
                Quaternion lookRot = Quaternion.LookRotation(Vector3.up, eyePosition - marblePosition);
                float angle = Quaternion.Angle(transform.rotation, lookRot);
                // Slower while still turning: 8 at 0 degrees, 4 at 10, 2 at 30.
                float speed = 8.0f / (1.0f + angle * 0.1f);

                Quaternion quat = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * 90.0f / angle);

                Vector3 pos = transform.position - transform.up * Time.deltaTime * speed;

                rigidbody.MovePosition(pos);
                rigidbody.MoveRotation(quat);
            }
        }

        if (look)
        {
            eye.material = red;
            if (!sawPlayer)
            {
                GetComponent<AudioSource>().Play();
            }
        }
        else
        {
            eye.material = cyan;
            if (sawPlayer)
            {
                GetComponent<AudioSource>().Stop();
            }
        }

        sawPlayer = look;

        // No ground within 0.2 units below a point 0.1 above the pivot means falling; the
        // explosion is scheduled only on the first such step, and isFalling never resets.
        if (!Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f))
        {
            if (!isFalling)
            {
                Invoke("DoExplode", 1.0f);
            }
            isFalling = true;
        }

        // Falling gives free physics, and a push from a marble using its gun leaves only Y
        // rotation free; otherwise it stays kinematic so MovePosition drives it.
        if (isFalling)
        {
            rigidbody.isKinematic = false;
            rigidbody.constraints = RigidbodyConstraints.None;
        }
        else if (isTouchingRocketedMarble)
        {
            rigidbody.isKinematic = false;
            rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        else
        {
            rigidbody.isKinematic = true;
        }

        // The push state ends once speed drops below 0.1.
        if (rigidbody.velocity.magnitude < 0.1f)
        {
            isTouchingRocketedMarble = false;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.transform.tag == "Player" && collision.transform.GetComponent<MarbleControl>().IsUsingGun())
        {
            isTouchingRocketedMarble = true;
        }
    }

    private void DoExplode()
    {
        exploded = true;
        Explode();
    }

    private void Explode()
    {
        exploder.Play();
        GameObject explosion = Instantiate(explosionPrefab);
        explosion.transform.position = transform.position + transform.up * 1.5f;
        // Reparenting keeps the sound source alive when this object is destroyed.
        exploder.transform.parent = explosion.transform;
        Invoke("GiveIonAndDestroy", 0.1f);
    }

    private void GiveIonAndDestroy()
    {
        GetComponent<GivesIon>().GiveIon(transform.position + transform.up * 1.5f);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    public override string Save()
    {
        return exploded.ToString();
    }

    /// <summary>
    /// Loading true removes it at once with a silent ion grant.
    /// </summary>
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            exploded = true;
            GetComponent<GivesIon>().GiveIonSilent();
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }
    }

    public bool HasExploded()
    {
        return exploded;
    }
}
