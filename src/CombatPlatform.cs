/*
 * Moves a platform along its parent's Y axis between heights 60, 80 and 100, depending on where
 * the player's marble is and whether the listed enemies are gone. Each physics step eases currentY
 * toward targetY at 5 units per second and moves the rigidbody there. A looping sound plus a start
 * clip play when motion begins, and a stop clip plays when it ends.
 */
using UnityEngine;

public class CombatPlatform : MonoBehaviour
{
    private Rigidbody rb;

    private float targetY;
    private float currentY;

    public GameObject[] enemies;

    private AudioSource audioSource;
    public AudioSource oneShots;

    public AudioClip startMoving;
    public AudioClip stopMoving;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();

        currentY = 80.0f;
        targetY = 80.0f;

        audioSource = GetComponent<AudioSource>();
    }

    private void FixedUpdate()
    {
        bool enemiesCleared = true;
        foreach (GameObject b in enemies) 
        {
            // A null entry counts as cleared; a live one must carry a CanTestIfExploded component.
            if (b != null && !b.GetComponent<CanTestIfExploded>().HasExploded())
            {
                enemiesCleared = false;
                break;
            }
        }

        currentY = Mathf.MoveTowards(currentY, targetY, Time.deltaTime*5.0f);

        if (Mathf.Abs(currentY - targetY) > 0.001f)
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
                oneShots.PlayOneShot(startMoving);
            }
        }
        else if (audioSource.isPlaying)
        {
            audioSource.Stop();
            oneShots.PlayOneShot(stopMoving);
        }

        Vector3 pos = transform.parent.TransformPoint(Vector3.up * currentY);
        rb.MovePosition(pos);

        GameObject[] marbles = GameObject.FindGameObjectsWithTag("Player");
        if (marbles.Length != 0)
        {
            Vector3 marble = marbles[0].transform.position;
            // Uses the larger of the X and Z gaps, a square footprint: gaps 1.5 and 1.9 give d =
            // 1.9, which is under 2 and sets the target.
            float d = Mathf.Max(Mathf.Abs(marble.x - transform.position.x), Mathf.Abs(marble.z - transform.position.z));
            if (d < 2.0f)
            {
                if (enemiesCleared)
                {
                    targetY = 60.0f;
                }
                else
                {
                    targetY = 100.0f;
                }
            }
            // Between 2 and 20.5 the target is left alone, so the platform keeps its last
            // destination until the marble goes farther than 20.5.
            if (d > 20.5f)
            {
                targetY = 80.0f;
            }
        }
    }
}
