/*
 * Runs a boss built from TwystSegments. Activate swaps the music, plays a cutscene and sets the
 * segments spinning. Update then rerolls their spins every 5 s and picks one to track the marble.
 * Once four segments are dead, a 3.5 s death sequence speeds them up, then spawns the core, an
 * explosion and possibly ion cells, and destroys the boss. A respawn puts everything back to its
 * inactive state.
 */
using UnityEngine;

public class Twyst : Saveable, HasOnRespawn
{
    public TwystSegment[] segments;
    public Cutscene cutscene;

    public GameObject ionCellPrefab;
    public GameObject corePrefab;
    public GameObject explosion;
    bool activated = false;

    bool registered = false;

    public VerticalMixingLoopPoints music;

    public VerticalMixingLoopPoints bossMusic;
    
    public void Activate() {
        if(activated) return;
        activated = true;
        music.GlobalFadeOut();
        // Boss music starts one second later, after the fade-out begins.
        Invoke("StartBossMusic", 1);
        cutscene.StartCutscene();
        GetComponent<DelayShowTitle>().ShowTitle();
        foreach(TwystSegment t in segments) t.Activate();
    }

    void StartBossMusic() {
        bossMusic.sources[0].Play();
    }

    float timer = 5;

    /// <summary>
    /// -10 means the death sequence has not begun; the &gt; -1 checks test for that.
    /// </summary>
    float deathT = -10;


    // Update is called once per frame
    void Update()
    {
        // Retries each frame until a marble exists, then registers for respawn once.
        if(!registered) {
            MarbleControl m = FindObjectOfType<MarbleControl>();
            if(m != null) {
                m.RegisterRespawn(this);
                registered = true;
            }
        }


        if(!activated) return;

        if(deathT > -1) {
            deathT += Time.deltaTime;
            foreach(TwystSegment t in segments) t.SpeedUp();

            if(deathT >= 3.5f) {
                Vector3 explosionPos = transform.position + transform.up * 6;
                // Ion cells spawn only while the saved boss ion count is 0, and setting it to 200
                // prevents repeats. The eight cells fly to a local circle of radius 10 at 45°
                // steps, e.g. i = 2 targets (0, 0.5, 10).
                if(BossFlagSaving.GetBossIons() == 0) {
                    BossFlagSaving.SetBossIons(200);
                    for(int i = 0; i < 8; i++) {
                        GameObject ionCell = Instantiate(ionCellPrefab, explosionPos, Quaternion.identity);
                        ionCell.GetComponentInChildren<IonCell>().notInSaveFile = true;
                        ionCell.AddComponent<FlyToPoint>().targetPosition = transform.TransformPoint(new Vector3(10 * Mathf.Cos((Mathf.PI / 4) * i), 0.5f, 10 * Mathf.Sin((Mathf.PI / 4) * i)));
                    }
                }

                GameObject core = Instantiate(corePrefab, explosionPos, Quaternion.identity);
                core.AddComponent<FlyToPoint>().targetPosition = transform.position + transform.up;
                Instantiate(explosion, explosionPos, transform.rotation);
                DummyEnemySaver.Create(identifier);
                Destroy(gameObject);
                return;
            }

        } else {
            int deaded = 0;
            foreach(TwystSegment t in segments) if(t.dead) deaded++;

            // The threshold is four dead segments, whatever the length of segments.
            if(deaded >= 4) {
                deathT = 0;
                foreach(TwystSegment t in segments) {
                    t.ReRollDead();
                    t.trackingMode = false;
                }

                bossMusic.GlobalFadeOut();
                cutscene.StartCutscene();
                return;
            }

            timer -= Time.deltaTime;
            if(timer < 0) {
                timer = 5;

                foreach(TwystSegment t in segments) {
                    t.ReRoll();
                    t.trackingMode = false;
                }

                // Up to 100 random picks, stopping at the first live segment; dead ones picked on
                // the way also get the flag, but they skip tracking in their FixedUpdate.
                for(int i = 0; i < 100; i++) {
                    TwystSegment t = segments[Random.Range(0, segments.Length)];
                    t.trackingMode = true;
                    if(!t.dead) break;
                }

            }
        }

    }

    void ResetMe() {
        activated = false;
        timer = 5;
        deathT = -10;
        
        foreach(TwystSegment t in segments) t.ResetMe();
    }

    public void OnRespawn()
    {
        ResetMe();
        // The normal music comes back only if boss music was still playing.
        if(bossMusic.GetComponent<AudioSource>().isPlaying) {
            bossMusic.GetComponent<AudioSource>().Stop();
            music.GlobalFadeIn();
        }
    }

    public override string Save()
    {
        // Saves whether the death sequence had started.
        return (deathT > -1).ToString();
    }

    public override void Load(string saveData)
    {
        bool.Parse(saveData);
    }
}
