/*
 * A boss turret with three hit points that regenerate. Each physics step while Morgana is alive,
 * it looks for the player within a 20-degree cone along its negative forward axis, using a raycast
 * of up to 50 units. A sighting sets seenTimer to 10 and records the hit point. For one second
 * after a sighting it fires every half second. For the full ten seconds it swings its rigidbody
 * toward the seen point. TakeHit lowers hp, and at zero notifies Morgana and spawns an explosion.
 * UpdateHP shows hp and lock-on on three material slots.
 */
using UnityEngine;

public class MorganaGun : MonoBehaviour
{
    public Rigidbody body;
    public Renderer targetRenderer;
    public Material hpMaterial;
    public Material noHpMaterial;
    public Material lockOnMaterial;

    public Light light;

    public Morgana morgana;

    public GameObject bulletPrefab;

    public GameObject explodePrefab;

    private float seenTimer;

    private float gunTimer;

    private Vector3 seenPosition;

    private int hp;
    private float hpTimer;

    public AudioSource hitSource;
    public AudioSource lockOnSource;


    // Start is called before the first frame update
    void Start()
    {
        // A negative seenTimer means the player has not been seen recently.
        seenTimer = -1;
        hp = 3;
        hpTimer = 0;
    }

    void FixedUpdate()
    {
        if (!morgana.IsAlive()) return;
        hpTimer += Time.deltaTime;

        // One hp returns per two seconds without a hit, up to 3. A gun at 0 hp never regenerates
        // because of the hp > 0 check.
        if(hpTimer > 2f && hp > 0)
        {
            hp++;
            if (hp > 3) hp = 3;
            hpTimer = 0f;
            UpdateHP();
        }

        // The barrel points along -forward, so the ray origin and the gun tip are offset along
        // that axis.
        Vector3 rayOrigin = transform.position + transform.up * 2.1f - transform.forward * 4.2f;
        Vector3 gunTipPosition = transform.position - transform.forward * 5.2f;

        seenTimer -= Time.deltaTime;

        GameObject[] pgo = GameObject.FindGameObjectsWithTag("Player");
        if (pgo.Length != 0)
        {
            Vector3 objAPos = rayOrigin;
            Vector3 objBPos = pgo[0].transform.position;
            RaycastHit check;

            // Only the first object tagged Player is checked, and only if it is in the cone and
            // the ray's first hit is its rigidbody.
            if (Vector3.Angle(objBPos - objAPos, -transform.forward) < 20 && Physics.Raycast(objAPos, objBPos - objAPos, out check, 50f))
            {
                if (check.rigidbody == pgo[0].GetComponent<Rigidbody>())
                {
                    // seenTimer <= 9 means more than a second has passed since the last sighting,
                    // so continuous tracking does not replay the lock-on sound.
                    if(seenTimer <= 9f && hp > 0)
                    {
                        lockOnSource.Play();
                    }
                    seenTimer = 10f;
                    seenPosition = check.point;
                    UpdateHP();
                }
            }
        }

        // Firing only happens within one second of a sighting: gunTimer accumulates and emits a
        // shot each time it passes 0.5.
        if (seenTimer > 9f && hp > 0)
        {
            gunTimer += Time.deltaTime;
            if (gunTimer > 0.5f)
            {

                gunTimer = 0f;

                GetComponent<AudioSource>().Play();

                GameObject bullet = Instantiate(bulletPrefab);
                bullet.transform.position = gunTipPosition;
                bullet.transform.rotation = Quaternion.LookRotation(-transform.forward);

                bullet.GetComponent<Rigidbody>().velocity = -transform.forward * 30f;
                bullet.GetComponent<CyburBullet>().destSpeed = 30f;
                bullet.GetComponent<CyburBullet>().acceleration = 5f;
            }

        }


        if(seenTimer > 0 && hp > 0)
        {
            // A constant pull of 100 toward the seen point plus damping of -3 times the tip's
            // velocity swings the rigidbody to aim.
            body.AddForceAtPosition(((seenPosition - gunTipPosition).normalized) * 100, gunTipPosition);
            body.AddForceAtPosition(-3 * body.GetPointVelocity(gunTipPosition), gunTipPosition);
        }
        else
        {
            // Once tracking ends, gunTimer resets, so the next sighting waits half a second before
            // the first shot.
            gunTimer = 0f;
        }
    }

    public void TakeHit()
    {
        if (!morgana.IsAlive()) return;
        this.hp -= 1;


        hpTimer = 0;
        UpdateHP();

        hitSource.Play();

        // The check is hp == 0, so GunIsDown fires once; further hits push hp below zero without
        // notifying again.
        if (hp == 0)
        {
            morgana.GunIsDown();
            Instantiate(explodePrefab, transform.position, transform.rotation);
        }
    }

    private void UpdateHP()
    {
        if (!morgana.IsAlive()) return;

        // Renderer.materials returns a copy, so the edited array must be assigned back below.
        Material[] m = targetRenderer.materials;

        // Slot i is lit when hp >= 4 - i: hp 3 lights slots 1-3, hp 1 lights only slot 3. Slot 0
        // is left as is, so the renderer needs at least four materials.
        for(int i = 1; i <= 3; i++)
        {
            if (hp >= 4-i)
            {
                if (seenTimer > 0) m[i] = lockOnMaterial;
                else m[i] = hpMaterial;
            }
            else m[i] = noHpMaterial;
        }

        targetRenderer.materials = m;

        if(hp == 0)
        {
            light.enabled = false;
        }
    }
}
