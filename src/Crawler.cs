/*
 * Moves a four-legged enemy over a rounded box centred on this transform, with the body's up axis
 * set against the surface normal. The body's place is a unit direction, spherePosition, which
 * RoundedCuboidProjection turns into a surface point and RoundedCuboidDirection into a normal.
 * Update steers that direction toward the first Player-tagged object, poses mainDisk and diskBase,
 * and re-plans one foot with CalculateLeg every 0.12 seconds. Die shows an explosion, then a
 * delayed call gives the ion and destroys the object; only the exploded flag is saved.
 */
using UnityEngine;

public class Crawler : Saveable {
    public float xRadius;
    public float yRadius;
    public float zRadius;
    public float edgeRadius;
    public Vector3 startDir;
    public Transform diskBase;
    public Transform mainDisk;
    public Transform[] legs;
    public GameObject explosionPrefab;
    public AudioSource stepSource;
    public AudioClip stepClip;
    public AudioClip explodeClip;

    private bool exploded;
    private Vector3 spherePosition;
    private Vector3 sphereForward;
    /// <summary>
    /// Per-leg quadratic Bezier: legA is where the foot lifted off, legB the raised midpoint, legC
    /// the landing, and legT the 0..1 progress.
    /// </summary>
    private Vector3[] legA;
    private Vector3[] legB;
    private Vector3[] legC;
    private float[] legT;
    private float nextLegT;
    private int nextLegI;

    /// <summary>
    /// Scales input so each coordinate in turn reaches its face plane; the shortest candidate is
    /// the hit on the sharp box. perp is the nearest point of the inner box shrunk by edgeRadius,
    /// and the result steps edgeRadius from perp toward that hit. Example: radii 5, edgeRadius 1,
    /// input (1,0,0) gives projX (5,0,0), perp (4,0,0), result (5,0,0).
    /// </summary>
    private Vector3 RoundedCuboidProjection(Vector3 input) {
        // A zero component has no plane hit, so the candidate is pushed far out and loses the
        // shortest-length comparison.
        Vector3 projX = input * 10000;
        if (input.x != 0) {
            projX = input * xRadius / Mathf.Abs(input.x); 
        }
        Vector3 projY = input * 10000;
        if (input.y != 0) {
            projY = input * yRadius / Mathf.Abs(input.y);
        }
        Vector3 projZ = input * 10000;
        if (input.z != 0) {
            projZ = input * zRadius / Mathf.Abs(input.z);
        }

        Vector3 bestProj = projX;
        if (projY.sqrMagnitude < bestProj.sqrMagnitude) {
            bestProj = projY;
        }
        if (projZ.sqrMagnitude < bestProj.sqrMagnitude) {
            bestProj = projZ;
        }

        float depthX = Mathf.Min(Mathf.Abs(projZ.x), Mathf.Abs(projY.x));
        float depthY = Mathf.Min(Mathf.Abs(projX.y), Mathf.Abs(projZ.y));
        float depthZ = Mathf.Min(Mathf.Abs(projX.z), Mathf.Abs(projY.z));

        Vector3 perp;
        if (Mathf.Abs(projX.y) <= yRadius - edgeRadius && Mathf.Abs(projX.z) <= zRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), projX.y, projX.z);
        } else if (Mathf.Abs(projY.x) <= xRadius - edgeRadius && Mathf.Abs(projY.z) <= zRadius - edgeRadius) {
            perp = new Vector3(projY.x, (yRadius - edgeRadius) * Mathf.Sign(input.y), projY.z);
        } else if (Mathf.Abs(projZ.y) <= yRadius - edgeRadius && Mathf.Abs(projZ.x) <= xRadius - edgeRadius) {
            perp = new Vector3(projZ.x, projZ.y, (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthX <= xRadius - edgeRadius) {
            perp = new Vector3(depthX * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthY <= yRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), depthY * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthZ <= zRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), depthZ * Mathf.Sign(input.z));
        } else {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        }
        return perp + (bestProj - perp).normalized * edgeRadius;
    }

    /// <summary>
    /// Same construction, but returns the unit vector from perp toward the sharp-box hit, the
    /// normal of the rounded surface there.
    /// </summary>
    private Vector3 RoundedCuboidDirection(Vector3 input) {
        Vector3 projX = input * 10000;
        if (input.x != 0) {
            projX = input * xRadius / Mathf.Abs(input.x); 
        }
        Vector3 projY = input * 10000;
        if (input.y != 0) {
            projY = input * yRadius / Mathf.Abs(input.y);
        }
        Vector3 projZ = input * 10000;
        if (input.z != 0) {
            projZ = input * zRadius / Mathf.Abs(input.z);
        }

        Vector3 bestProj = projX;
        if (projY.sqrMagnitude < bestProj.sqrMagnitude) {
            bestProj = projY;
        }
        if (projZ.sqrMagnitude < bestProj.sqrMagnitude) {
            bestProj = projZ;
        }

        float depthX = Mathf.Min(Mathf.Abs(projZ.x), Mathf.Abs(projY.x));
        float depthY = Mathf.Min(Mathf.Abs(projX.y), Mathf.Abs(projZ.y));
        float depthZ = Mathf.Min(Mathf.Abs(projX.z), Mathf.Abs(projY.z));

        Vector3 perp;
        if (Mathf.Abs(projX.y) <= yRadius - edgeRadius && Mathf.Abs(projX.z) <= zRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), projX.y, projX.z);
        } else if (Mathf.Abs(projY.x) <= xRadius - edgeRadius && Mathf.Abs(projY.z) <= zRadius - edgeRadius) {
            perp = new Vector3(projY.x, (yRadius - edgeRadius) * Mathf.Sign(input.y), projY.z);
        } else if (Mathf.Abs(projZ.y) <= yRadius - edgeRadius && Mathf.Abs(projZ.x) <= xRadius - edgeRadius) {
            perp = new Vector3(projZ.x, projZ.y, (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthX <= xRadius - edgeRadius) {
            perp = new Vector3(depthX * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthY <= yRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), depthY * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        } else if (depthZ <= zRadius - edgeRadius) {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), depthZ * Mathf.Sign(input.z));
        } else {
            perp = new Vector3((xRadius - edgeRadius) * Mathf.Sign(input.x), (yRadius - edgeRadius) * Mathf.Sign(input.y), (zRadius - edgeRadius) * Mathf.Sign(input.z));
        }
        return (bestProj - perp).normalized;
    }

    /// <summary>
    /// The old landing becomes the lift-off point; a ray from ahead of the body, turned 45 plus 90
    /// degrees per leg around up, finds the new landing, and a foot within 2 units of the player
    /// lands on the player.
    /// </summary>
    private void CalculateLeg(int i) {
        legA[i] = legC[i];
        Vector3 top = -RoundedCuboidDirection(spherePosition);
        Vector3 side = sphereForward;
        Vector3 start = Quaternion.AngleAxis(45 + 90 * i, top) * side * 2.12f;
        Vector3 origin = transform.position + RoundedCuboidProjection(spherePosition) + side * 2.12f;
        Vector3 dir = start - top;
        RaycastHit hit;
        if (Physics.Raycast(origin, dir, out hit)) {
            dir = hit.point - origin;
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if (players.Length != 0) {
            if ((players[0].transform.position - (origin + dir)).magnitude < 2) {
                dir = players[0].transform.position - origin;
            }
        } 
        legC[i] = origin + dir;
        legB[i] = (legA[i] + legC[i]) / 2 + top;
        legT[i] = 0;
    }

    /// <summary>
    /// Each curve collapses onto its landing with legT at 1, so legs start planted and no step
    /// sound plays at first.
    /// </summary>
    void Start() {
        spherePosition = startDir.normalized;
        sphereForward = Vector3.Cross(Vector3.right, spherePosition);
        legA = new Vector3[4];
        legB = new Vector3[4];
        legC = new Vector3[4];
        legT = new float[4];
        nextLegT = 0;
        nextLegI = 0;
        for (int i = 0; i < 4; i++) {
            CalculateLeg(i);
            legA[i] = legC[i];
            legB[i] = legC[i];
            legT[i] = 1;
        }
    }

    void Update() {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if (players.Length != 0) {
            Vector3 playerPos = players[0].transform.position;
            Vector3 playerDir = (playerPos - transform.position).normalized;
            if ((spherePosition - playerDir).magnitude > 0.1f) {
                Vector3 newSpherePosition = spherePosition;
                // The body slides only within 20 units of the player, at 0.25 per second along the
                // unit direction; farther away it still turns.
                if ((mainDisk.position - players[0].transform.position).magnitude < 20) {
                    newSpherePosition = Vector3.MoveTowards(spherePosition, playerDir, Time.deltaTime * 0.25f);
                }
                Vector3 top = -RoundedCuboidDirection(newSpherePosition);
                sphereForward = Vector3.ProjectOnPlane(playerDir - spherePosition, top).normalized;
                spherePosition = newSpherePosition.normalized;
                mainDisk.position = transform.position + RoundedCuboidProjection(newSpherePosition);
                mainDisk.rotation = Quaternion.LookRotation(sphereForward, top);
                diskBase.position = mainDisk.position;
                diskBase.rotation = mainDisk.rotation * Quaternion.Euler(-90, 0, 0);
            }

            // Steps last 0.2 seconds (legT grows 5 per second) but start every 0.12, so two can
            // overlap.
            nextLegT += Time.deltaTime;
            if (nextLegT > 0.12f) {
                nextLegT = 0;
                // Takes the two bits of 45 at slot nextLegI; for slot 1, 45 >> 2 is 11 and 11 & 3
                // is 3. The four slots pick four different legs.
                CalculateLeg((45 >> nextLegI * 2) & 3);
                nextLegI++;
                if (nextLegI >= 4) {
                    nextLegI = 0;
                }
            }
            
        }

        for (int i = 0; i < 4; i++) {
            float lastLegT = legT[i];
            legT[i] += 5 * Time.deltaTime;
            if (legT[i] >= 1) {
                if (lastLegT < 1) {
                    stepSource.pitch = Random.Range(0.8f, 1.3f);
                    stepSource.PlayOneShot(stepClip); 
                }
                legT[i] = 1;
            }
            Vector3 legAB = Vector3.Lerp(legA[i], legB[i], legT[i]);
            Vector3 legBC = Vector3.Lerp(legB[i], legC[i], legT[i]);
            Vector3 leg = Vector3.Lerp(legAB, legBC, legT[i]);
            // Points each leg's down axis at a spot 6 units above the disk, then lifts it 0.3
            // along that line.
            Vector3 top = mainDisk.position - legs[i].position + mainDisk.up * 6;
            legs[i].rotation = Quaternion.FromToRotation(-legs[i].up, top) * legs[i].rotation;
            legs[i].position = leg + top.normalized * 0.3f;
        }
    }

    public void Die() {
        exploded = true;
        Explode();
    }

    /// <summary>
    /// Invoke finds GiveIonAndDestroy by name string, so renaming that method stops the
    /// destruction.
    /// </summary>
    private void Explode() {
        stepSource.pitch = 1f;
        stepSource.PlayOneShot(explodeClip);
        GameObject particles = Instantiate(explosionPrefab);
        particles.transform.position = mainDisk.position;
        Invoke("GiveIonAndDestroy", 0.5f);
    }

    private void GiveIonAndDestroy() {
        GetComponent<GivesIon>().GiveIon(mainDisk.position);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    public override string Save() {
        return exploded.ToString();
    }

    /// <summary>
    /// A saved kill removes the enemy at once, without sound, particles or delay.
    /// </summary>
    public override void Load(string saveData) {
        bool loadExploded = bool.Parse(saveData);
        if (loadExploded) {
            GetComponent<GivesIon>().GiveIonSilent();
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }
    }
}
