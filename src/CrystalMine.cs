/*
 * Arms this mine when something enters its trigger or when another script calls ExplodeMe. While
 * armed it wobbles for one second, then spawns an explosion, advances the platform spinner and
 * activates the falling blocks. It then stays hidden and regrows over five seconds. The single
 * timer t drives every phase: it is held at 0 while idle, runs from 0 to 1 while armed, and climbs
 * from -5 back to 0 while recovering.
 */
using UnityEngine;

public class CrystalMine : MonoBehaviour
{
    private Quaternion baseRotation;
    private float t;
    private bool toExplode;

    public GameObject explosion;

    public SpinPlatforms spinPlatforms;
    public FallingStoneBlock[] fallingStoneBlocks;

    // Start is called before the first frame update
    void Start()
    {
        baseRotation = transform.rotation;
        t = 0.0f;
        toExplode = false;
    }

    // Update is called once per frame
    void Update()
    {
        // t counts up only while armed or recovering; when the mine is idle it is pinned at 0, so
        // the wobble stays at zero.
        if (toExplode || t < 0.0f)
        {
            t += Time.deltaTime;
        }
        else
        {
            t = 0.0f;
        }

        // The wobble grows to 10 degrees about a new random axis each frame. Scale is 0 from t=-5
        // to t=-1 and grows back to full size by t=0.
        transform.rotation = baseRotation * Quaternion.AngleAxis(10.0f * Mathf.Clamp01(t), Random.onUnitSphere);
        transform.localScale = Vector3.one * Mathf.Clamp01(t + 1.0f);

        if (toExplode && t >= 1.0f)
        {
            toExplode = false;
            // Setting t to -5 hides the mine at scale 0 and blocks re-arming until t climbs back
            // to 0.
            t = -5.0f;

            Instantiate(explosion, transform.position, Quaternion.identity);

            if (spinPlatforms != null)
            {
                spinPlatforms.SpinToNext();
            }

            foreach (FallingStoneBlock f in fallingStoneBlocks)
            {
                f.Activate();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Contact is ignored while the mine is recovering (t<0) or already armed, so chained
        // triggers cannot restart the fuse.
        if (t >= 0.0f && !toExplode)
        {
            toExplode = true;
            t = 0.0f;
            GetComponent<AudioSource>().Play();
        }
    }
    public void ExplodeMe()
    {
        if (t >= 0.0f && !toExplode)
        {
            toExplode = true;
            t = 0.0f;
            GetComponent<AudioSource>().Play();
        }
    }
}
