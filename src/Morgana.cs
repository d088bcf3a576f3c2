/*
 * Boss behaviour driven by a four-state machine. It stays IDLE until the player touches one of its
 * parts. Then it starts the intro cutscene, music and lights and alternates between CENTER
 * (gliding to a bobbing target point) and SPIN (a timed yaw swing). Each MorganaGun that loses all
 * hp calls GunIsDown, and the fourth call switches to DIE. In DIE the boss rises, and after seven
 * seconds it spawns a core, possibly ion cells and an explosion, records itself with
 * DummyEnemySaver and destroys itself. The hover sound's pitch follows movement and spin speed.
 */
using UnityEngine;

public class Morgana : Saveable
{
    public Rigidbody body;

    public Light[] lights;

    public SimpleCuttingLoopPoints music;



    private float stateTimer;
    private int stateFlag;
    private Vector3 idealPosition;

    private AudioSource hover;

    public Cutscene intro;

    public Cutscene death;

    public GameObject explosion;

    public GameObject ionCellPrefab;

    public GameObject corePrefab;


    /// <summary>
    /// False before the fight and during death; MorganaGun uses it to stay dormant then.
    /// </summary>
    public bool IsAlive()
    {
        return state != MorganaState.IDLE && state != MorganaState.DIE;
    }


    // Start is called before the first frame update
    void Start()
    {
        state = MorganaState.IDLE;
        idealPosition = new Vector3(0, 100, -20);
        hover = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        // Once playback passes a fixed sample position, it jumps back a fixed number of samples so
        // the hover sound keeps looping a section.
        if(hover.timeSamples >= 500085)
        {
            hover.timeSamples -= 219211;
        }

        // The timer runs in every state, and each state change resets it.
        stateTimer += Time.deltaTime;

        // The target bobs one unit up and down around idealPosition, with a period of about 6.28
        // seconds.
        Vector3 destPosition = idealPosition + Mathf.Sin(Time.fixedTime) * Vector3.up;
        float spdd = 0f;
        float spdt = 0f;

        switch (state)
        {
            case MorganaState.CENTER:

                // spdd only feeds the hover pitch and is capped at 5. The movement itself is
                // limited to 5 units per second.
                spdd = Mathf.Min(5, (destPosition - body.position).magnitude / Time.deltaTime);
                body.MovePosition(Vector3.MoveTowards(body.position, destPosition, Time.deltaTime * 5));


                if (Vector3.Distance(body.position, destPosition) < 0.1f)
                {
                    state = MorganaState.SPIN;
                    stateTimer = 0f;
                    // stateFlag picks the spin direction for this SPIN phase.
                    stateFlag = Random.value > 0.5f ? 1 : 0;
                }
                break;
            case MorganaState.SPIN:

                spdd = Mathf.Min(5, (destPosition - body.position).magnitude / Time.deltaTime);
                body.MovePosition(Vector3.MoveTowards(body.position, destPosition, Time.deltaTime * 5));

                // For 5-10 s the yaw rate rises from 0 to 50 degrees per second. At 10 s it flips
                // sign and eases back to 0 by 15 s. stateFlag mirrors the whole pattern, and
                // outside 5-15 s there is no spin.
                float offsetRotation = Mathf.Sin((stateTimer - 5f) * Mathf.PI / 10f);
                if (stateTimer > 10f) offsetRotation = -offsetRotation;
                if (stateFlag == 1) offsetRotation = -offsetRotation;
                offsetRotation *= 50f;
                if (stateTimer < 5f || stateTimer > 15f) offsetRotation = 0f;

                spdt = Mathf.Abs(offsetRotation);

                body.MoveRotation(
                    Quaternion.Euler(0, Time.deltaTime * offsetRotation, 0) * body.rotation
                    );
                if (stateTimer > 20f)
                {
                    // After 20 s a new hover point is drawn from a box, and the boss glides there
                    // in CENTER.
                    idealPosition = new Vector3(Random.Range(-15f, 15f), Random.Range(90f, 100f), Random.Range(-35f, -5f));
                    state = MorganaState.CENTER;
                    stateTimer = 0f;
                }
                break;
            case MorganaState.DIE:

                // Speed grows by 10 units per second each second, reaching 70 by the time the boss
                // is removed.
                destPosition = new Vector3(0f, 5000f, -20f);
                spdd = 10 * stateTimer;

                body.MovePosition(Vector3.MoveTowards(body.position, destPosition, Time.deltaTime * spdd));

                if (stateTimer > 7f)
                {
                    // Ion cells spawn only when GetBossIons returns 0, after setting it to 150.
                    // The six cells fly to points 60 degrees apart on a ring of radius 10 around
                    // the core's target point.
                    if (BossFlagSaving.GetBossIons() == 0)
                    {
                        BossFlagSaving.SetBossIons(150);
                        for (int i = 0; i < 6; i++)
                        {
                            GameObject go = Instantiate(ionCellPrefab, body.position, Quaternion.identity);
                            go.GetComponentInChildren<IonCell>().notInSaveFile = true;
                            go.AddComponent<FlyToPoint>().targetPosition = new Vector3(10f * Mathf.Cos(i * Mathf.PI / 3f), 80.5f, -20f + 10f * Mathf.Sin(i * Mathf.PI / 3f));
                        }
                    }
                    GameObject core = Instantiate(corePrefab, body.position, Quaternion.identity);
                    core.AddComponent<FlyToPoint>().targetPosition = new Vector3(0, 80.5f, -20f);

                    GameObject boom = Instantiate(explosion, body.position, body.rotation);
                    DummyEnemySaver.Create(identifier);

                    Destroy(gameObject);
                }
                break;
        }

        // Example: spdd 5 with spdt 50 gives pitch 2. Pitch then changes by at most 1 per second.
        float hoverPitch = 1 + spdd * 0.1f + spdt * 0.01f;

        

        hover.pitch = Mathf.MoveTowards(hover.pitch, hoverPitch, Time.deltaTime);
    }

    public void ProcessCollision(Collision collision, MorganaCollider mc)
    {

        // Player contact starts the fight only from IDLE; later contacts do nothing.
        if(collision.collider.tag == "Player")
        {
            if(state == MorganaState.IDLE)
            {
                music.ChangeClip(2);
                intro.StartCutscene();
                GetComponent<DelayShowTitle>().ShowTitle();

                hover.Play();
                hover.timeSamples = 31848;

                state = MorganaState.CENTER;
                stateTimer = 0;

                foreach(Light light in lights)
                {
                    light.enabled = true;
                }
            }
        }
        else if(collision.collider.tag == "MarbleBullet" || collision.collider.tag == "MarbleBlast")
        {
            // Bullets and blasts damage a gun only on colliders flagged isTarget, and only when
            // the first contact normal points against that collider's forward axis.
            if (mc.isTarget)
            {
                if (Vector3.Dot(collision.GetContact(0).normal, mc.transform.forward) < 0)
                {
                    mc.gun.TakeHit();
                }
            }
        }
    }
    

    private enum MorganaState { IDLE, CENTER, SPIN, DIE}
    private MorganaState state;

    /// <summary>
    /// hp counts working guns; each GunIsDown call removes one.
    /// </summary>
    private int hp = 4;

    public void GunIsDown()
    {
        hp -= 1;

        if(hp <= 0)
        {
            state = MorganaState.DIE;
            stateTimer = 0f;

            music.GetComponent<AudioSource>().Stop();
            death.StartCutscene();
        }
    }

    /// <summary>
    /// The saved string records whether the boss was defeated.
    /// </summary>
    public override string Save()
    {
        return (hp <= 0).ToString();
    }

    public override void Load(string saveData)
    {
        bool.Parse(saveData);
    }
}
