/*
 * A defeated boss body that plays impact sounds and explodes after five seconds. While the boss
 * ion count is zero, it spawns ten ion cells flying to a ring around a fixed point. It then sends
 * a core to that point, passes its identifier to DummyEnemySaver.Create and destroys itself.
 */
using UnityEngine;

public class KairalRagdoll : Saveable
{
    public GameObject explosion;
    public GameObject ionCellPrefab;
    public GameObject corePrefab;

    void Start()
    {
        Invoke("Explode", 5f);
    }

    void OnCollisionEnter(Collision collision)
    {
        AudioSource impact = GetComponent<AudioSource>();
        // Volume scales with the collision impulse and is full at 200.
        impact.volume = Mathf.Clamp01(collision.impulse.magnitude / 200f);
        impact.Play();
    }

    void Explode()
    {
        if (BossFlagSaving.GetBossIons() == 0)
        {
            BossFlagSaving.SetBossIons(100);
            float a = 0f;
            // Places the ten cells at 36-degree steps on a circle of radius 10 around (4.5, 216.5,
            // −7.8).
            for (int i = 0; i < 10; i++)
            {
                GameObject spawnIon = Instantiate(ionCellPrefab, transform.position, Quaternion.identity);
                spawnIon.GetComponentInChildren<IonCell>().notInSaveFile = true;
                spawnIon.AddComponent<FlyToPoint>().targetPosition = new Vector3(4.5f + 10f * Mathf.Cos(a), 217f - 0.5f, -7.8f + 10f * Mathf.Sin(a));
                a += Mathf.PI * 2 / 10f;
            }
        }

        GameObject core = Instantiate(corePrefab, transform.position, Quaternion.identity);
        core.AddComponent<FlyToPoint>().targetPosition = new Vector3(4.5f, 217f - 0.5f, -7.8f);

        Instantiate(explosion, transform.position, transform.rotation);
        DummyEnemySaver.Create(identifier);
        Destroy(gameObject);
    }

    public override string Save()
    {
        return true.ToString();
    }

    public override void Load(string saveData)
    {
    }
}
