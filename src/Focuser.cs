/*
 * A turret that spins its blades and turns toward the player once a raycast confirms line of
 * sight. It stretches its lasers to a shared endpoint, and that endpoint heats the marble when it
 * reaches it. A marble touch starts a one-second shrink, after which the turret explodes, hands
 * out an ion half a second later and destroys itself. destroyT holds the state: -1 means active
 * and 0 to 1 means shrinking. Only the exploded flag is saved, and loading true removes the turret
 * without the effects.
 */
using UnityEngine;

public class Focuser : Saveable
{
    public Transform blades;
    private float bladesT;

    public Transform[] lasers;
    private bool exploded;

    /// <summary>
    /// Current beam length. Each frame it eases toward the player's distance at 10 units per
    /// second.
    /// </summary>
    private float laserDistance = 25.0f;
    private float destroyT = -1.0f;

    public GameObject explosionPrefab;
    public AudioSource exploder;
    public AudioSource turn;
    public AudioSource sizzle;

    void Update()
    {
        bool sizzling = false;

        bladesT += Time.deltaTime;
        // The blades turn at 400 degrees per second about local z.
        blades.localRotation = Quaternion.Euler(0.0f, 0.0f, bladesT * 400.0f);

        // Active state. The rigidbody's velocities are zeroed every frame so that hits do not move
        // the turret.
        if (destroyT < -0.5f)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            if (players.Length != 0)
            {
                Vector3 playerPosition = players[0].transform.position;
                Vector3 playerDirection = (playerPosition - transform.position).normalized;
                float playerDistance = (playerPosition - transform.position).magnitude;

                // The cast starts 15 units out toward the player. It counts as a clear view only
                // if the hit lies within 0.25 of the player's distance. Example: player 30 away,
                // hit at 15 from that start gives 30-15-15=0, which passes.
                if (Physics.Raycast(transform.position + playerDirection * 15.0f, playerDirection, out RaycastHit raycastHit, 50.0f) &&
                    playerDistance - raycastHit.distance - 15.0f < 0.25f)
                {
                    Quaternion playerRotation = Quaternion.LookRotation(playerDirection, Vector3.up);
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, playerRotation, 10.0f * Time.deltaTime);
                    laserDistance = Mathf.MoveTowards(laserDistance, playerDistance, 10.0f * Time.deltaTime);

                    Vector3 laserEnd = transform.position + transform.forward * laserDistance;
                    // Heat is applied only when the beam end is within 0.2 of the player and the
                    // player carries a MarbleControl.
                    if (Vector3.Distance(laserEnd, playerPosition) < 0.2f && players[0].GetComponent<MarbleControl>() != null)
                    {
                        MarbleTemperature.Heat(0.2f);
                        sizzling = true;
                    }

                    foreach (Transform l in lasers)
                    {
                        l.gameObject.SetActive(true);

                        Vector3 laserBeam = laserEnd - l.position;
                        Vector3 laserDir = laserBeam.normalized;
                        float laserDist = laserBeam.magnitude;
                        l.rotation = Quaternion.LookRotation(laserDir);
                        // Each laser's z scale equals its own distance to the shared endpoint.
                        l.localScale = new Vector3(1.0f, 1.0f, laserDist);
                    }

                    if (!turn.isPlaying)
                    {
                        turn.Play();
                    }
                }
                else
                {
                    foreach (Transform l in lasers)
                    {
                        l.gameObject.SetActive(false);
                    }

                    if (turn.isPlaying)
                    {
                        turn.Stop();
                    }
                }
            }
        }
        else if (destroyT < 1.0f)
        {
            destroyT += Time.deltaTime;
            // Over the shrink second the scale drops from 1 to 0.2.
            transform.localScale = Vector3.one * (1.0f - 0.8f * destroyT);

            if (destroyT >= 1.0f)
            {
                DoExplode();
            }
        }

        // The sizzle sound follows whether heat was applied this frame.
        if (sizzling)
        {
            if (!sizzle.isPlaying)
            {
                sizzle.Play();
            }
        }
        else
        {
            if (sizzle.isPlaying)
            {
                sizzle.Stop();
            }
        }
    }

    public void DoExplode()
    {
        exploded = true;
        Explode();
    }

    void Explode()
    {
        exploder.Play();
        GameObject explosion = Instantiate(explosionPrefab);
        explosion.transform.position = transform.position;
        // Parenting the exploder audio to the explosion keeps it from being destroyed with this
        // object.
        exploder.transform.parent = explosion.transform;

        Invoke("GiveIonAndDestroy", 0.5f);
    }

    void GiveIonAndDestroy()
    {
        GetComponent<GivesIon>().GiveIon(transform.position);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first marble contact while the turret is active starts the shrink.
        if (destroyT < -0.5f && collision.collider.GetComponent<MarbleControl>() != null)
        {
            destroyT = 0.0f;
        }
    }

    public override string Save()
    {
        return exploded.ToString();
    }

    public override void Load(string saveData)
    {
        // bool.Parse throws unless the saved text is "True" or "False", case-insensitive.
        if (bool.Parse(saveData))
        {
            GetComponent<GivesIon>().GiveIonSilent();
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }
    }
}
