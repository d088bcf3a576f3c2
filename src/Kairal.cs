/*
 * Runs a boss that circles its parent on a polar path. A state machine cycles through idle, dive,
 * curve out, fly around and curve in, and Update turns each state's distance, angle, height,
 * pitch, yaw and flap into a pose. A separate interior value animates a cannon that holds and then
 * launches the marble. A hammer hit close by replaces the boss with a ragdoll.
 */
using UnityEngine;

public class Kairal : Saveable, HasOnRespawn
{
	enum KairalState
	{
        IDLE,
        DIVE,
        CURVEOUT,
        FLYAROUND,
        CURVEIN
    };

    public Transform wingL, wingR;

    float theta = 30f;

    KairalState state;
    float totalTime;
    float stateTime;

    /// <summary>
    /// Extra height from 0 to 95 that also shrinks orbit distances by the factor 1 − 0.006 × mainh.
    /// </summary>
    float mainh;

    public Transform drill;

    public Transform button;
    public Transform cannonI;
    public Transform cannonS;
    public Transform cannonB;

    float prevflap;

    public Transform cover;

    public GameObject ringPrefab;

    public Cutscene startCutscene;
    public Cutscene deathCutscene;

    public AudioSource music;

    public GameObject goDownBlocker;

    /// <summary>
    /// Cannon progress from 0 to 2. It moves by interiorState at one unit a second: 1 raises it, −1
    /// lowers it and 0 holds it.
    /// </summary>
    float interiorT;
    int interiorState;

    float startT;

    public GameObject deathPrefab;

    bool started;

    public GameObject corePrefab;

    bool everStarted;

    public AudioClip hitGround;

    public AudioClip enterCannon;

    MarbleControl mc;

    void Update()
    {
        // Once playback passes a fixed sample position, it jumps back by a fixed sample count,
        // repeating a section without stopping the source.
        if (music.timeSamples > 7408800)
        {
            music.timeSamples -= 7338240;
        }

        if (started)
        {
            startT += Time.deltaTime / 5f;
            if (startT > 1f)
            {
                startT = 1f;
            }
        }

        bool inInterior = false;

        MarbleControl marble = FindObjectOfType<MarbleControl>();
        if (marble != null)
        {
            if(mc == null)
            {
                marble.RegisterRespawn(this);
            }

            mc = marble;
            if (mc.transform.position.y > transform.parent.position.y + 100f)
            {
                inInterior = true;
            }
        }

        totalTime += Time.deltaTime;
        stateTime += Time.deltaTime;

        float distance = 0f;
		float bobHeight = 0f, pitch = 0f, flap = 0f, yaw = 0f;
		var currentState = state;
        
        // Fires once the marble is held (interiorT past 1) and the blast control is pressed. It
        // frees the marble, launches it at 70 along the barrel and retracts the cannon.
        if (interiorState >= 0 && interiorT > 1f && ModuleLists.GetControl("blast") >= 0.5f)
        {
            interiorState = -1;
            mc.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            mc.GetComponent<Rigidbody>().velocity = cannonB.forward * 70f;
            cannonB.GetComponent<AudioSource>().Play();
        }

        interiorT += Time.deltaTime * interiorState;
        if(interiorState == 1 && interiorT > 2f)
        {
            interiorState = 0;
            interiorT = 2f;
        }
        if(interiorState == -1 && interiorT < 0f)
        {
            interiorState = 0;
            interiorT = 0f;
        }

        // mainh climbs toward 95 only while the marble is more than 100 above the parent and the
        // boss is curving out or circling. It falls back to 0 whenever the marble is below that.
        if (inInterior && (state == KairalState.CURVEOUT || state == KairalState.FLYAROUND))
        {
            mainh = Mathf.MoveTowards(mainh, 95f, Time.deltaTime * 20f);
        }
        if (!inInterior)
        {
            mainh = Mathf.MoveTowards(mainh, 0.0f, Time.deltaTime * 20f);
        }

		switch (currentState)
		{
			case KairalState.IDLE:
			{
                    // At startT 0 the factor is 2, so the boss idles 140 away and closes to 70 as
                    // startT reaches 1 (with mainh 0).
                    distance = -70f * (1f - startT + 1f - 0.006f * mainh);
                    flap = 15f * Mathf.Sin(stateTime * 2f * Mathf.PI);
			        yaw = theta;
			        bobHeight = mainh + 2f*Mathf.Cos(stateTime * 2f * Mathf.PI) - 2f;
			        
			        if (stateTime >= 2f)
			        {
			            stateTime = 0f;
			            // Every two seconds there is a 70% chance to dive, but only at ground
			            // height and after the approach has finished.
			            if (UnityEngine.Random.value < 0.7f && mainh < 1f && startT > 0.99f)
			                state = KairalState.DIVE;
			        }
					break;
			}
			
			case KairalState.DIVE:
			{
                float t2;
                
			    // t2 rises from 0 to 0.5 over 3 seconds, holds for 12, then goes to 1 over the
			    // last 3. Distance therefore swings from −70 through 0 to +70, and the boss ends
			    // on the far side.
			    if (stateTime < 3f)
			        t2 = stateTime / 6f;
			    else if (stateTime < 15)
	                t2 = 0.5f;
			    else
			        t2 = (stateTime - 12f) / 6f;

			    float t = 0.5f - 0.5f * Mathf.Cos(t2 * Mathf.PI);

			    float t3 = 0f;
			    if (stateTime > 3f && stateTime < 15f)
			    {
			        t3 = (stateTime - 3f) / 12f;
			    }

                distance = -70f * Mathf.Cos(t2 * Mathf.PI) * (1f - 0.006f * mainh);
			    // Stays near 10 for almost the whole dive, dropping only where t2 is close to 0 or
			    // 1. The second term adds a wobble that peaks at 7.5 halfway through the hold.
			    flap = 10f / (1f + Mathf.Pow(2.15f * (t2 - 0.5f), 100));
			    flap += 30f * t3 * (1f - t3) * Mathf.Cos(t3 * 100f);
                // During the hold t is 0.5, which gives a height 16 below mainh and a 40-degree
                // pitch.
                bobHeight = mainh - 8f + 8f * Mathf.Cos(t * Mathf.PI * 2f);
			    pitch = 10f * Mathf.Sin(t * Mathf.PI * 2f);
			    pitch += 40f / (1f + Mathf.Pow(20f * t - 10f, 2f));
			    yaw = theta;
			    
			    if (stateTime >= 3f && stateTime - Time.deltaTime < 3f)
			    {
			        GetComponent<AudioSource>().PlayOneShot(hitGround);
			    }
			    
			    // True on the frame stateTime crosses each whole second from 4 to 14, which spawns
			    // eleven rings 6 units behind the drill at a fixed height.
			    if(stateTime > 3.5f && stateTime < 14.5f && stateTime % 1f < 0.5f && (stateTime - Time.deltaTime) % 1f > 0.5f)
			    {
			        Vector3 position = drill.position - drill.forward * 6f;
			        position.y = transform.parent.position.y + 28f;
			        Instantiate(ringPrefab, position, Quaternion.Euler(-90, 0, 0), transform.parent);
			    }
			    
			    if (stateTime >= 18f)
			    {
                    state = KairalState.CURVEOUT;
			        stateTime = 0f;
			    }
					break;
			}
			case KairalState.CURVEOUT:
			{
                    float t = stateTime / 2f;

                    distance = (90f - 20f * Mathf.Cos(t * Mathf.PI)) * (1f - 0.006f * mainh);
				    flap = 15f * Mathf.Sin(stateTime * 2f * Mathf.PI);
                    bobHeight = mainh + 2f * Mathf.Cos(stateTime * 2f * Mathf.PI) - 2f;
					theta += 30f * t * Time.deltaTime;
					yaw = theta + 90f * t;

					if (stateTime >= 2f)
					{
                        state = KairalState.FLYAROUND;
						stateTime = 0f;
					}
					break;
			}
			case KairalState.FLYAROUND:
			{
				    distance = 110f * (1f - 0.006f * mainh);
				    flap = 15f * Mathf.Sin(stateTime * 2f * Mathf.PI);
                    bobHeight = mainh + 2f * Mathf.Cos(stateTime * 2f * Mathf.PI) - 2f;
					theta += 30f * Time.deltaTime;
					yaw = theta + 90f;

					if (stateTime >= 2f)
					{
						stateTime = 0f;
                        // Outside the boss there is a 70% chance every two seconds. Inside, the
                        // boss also waits until mainh is near 95 and theta is in the first half of
                        // a 120-degree span.
                        if (UnityEngine.Random.value < 0.7f && (!inInterior || (mainh > 94f && theta % 120f < 60f)))
                        {
							state = KairalState.CURVEIN;
						}
					}
					break;
			}
			case KairalState.CURVEIN:
			{
				    float t = 1f - stateTime / 2f;

                    distance = (90f - 20f * Mathf.Cos(t * Mathf.PI)) * (1f - 0.006f * mainh);
				    flap = 15f * Mathf.Sin(stateTime * 2f * Mathf.PI);
                    bobHeight = mainh + 2f * Mathf.Cos(stateTime * 2f * Mathf.PI) - 2f;
					theta += 30f * t * Time.deltaTime;
					yaw = theta + 180f - 90f * t;

					if (stateTime >= 2f)
					{
					    // Adding 180 to theta and negating distance keeps the same point in space,
					    // which hands over to the negative distances of IDLE.
					    theta += 180f;
					    distance = -distance;
                        state = KairalState.IDLE;
						stateTime = 0f;
					}
					break;
			}
		}

        // With distance −70 and theta 30, the local position is (−35, 50 + bob, −60.6).
        transform.localPosition = new Vector3(distance * Mathf.Sin(Mathf.Deg2Rad * theta), 50f + bobHeight, distance * Mathf.Cos(Mathf.Deg2Rad * theta));
		transform.localRotation = Quaternion.Euler(pitch, yaw, 0f);

        wingL.localRotation = Quaternion.Euler(-90f + flap, -90f, 90f);
        wingR.localRotation = Quaternion.Euler(-90f + flap, 90f, -90f);

        if(flap < 0f && prevflap >= 0f && started)
        {
            GetComponent<AudioSource>().Play();
        }

        prevflap = flap;

        drill.localRotation = Quaternion.Euler(0, 0, totalTime * 360f);

        // As interiorT goes from 0 to 1, the cover turns from −70 to 70 degrees. The button drops
        // 6 per unit and is held at −2.4 from 0.5 on.
        cover.localRotation = Quaternion.Euler(0, 0, -70f + 140f * interiorT);
        button.localPosition = new Vector3(0f, 0.6f - 6f * interiorT, 1f);
        if(interiorT > 0.5f)
        {
            button.localPosition = new Vector3(0f, -2.4f, 1f);
        }

        cannonI.localPosition = new Vector3(0f, -1f, 1f);
        if(interiorT > 0.8f)
        {
            float t2 = (interiorT - 0.8f) / 1.2f;
            cannonI.localPosition = new Vector3(0f, -1f + 2.6f * (t2), 1f);
        }
        
        Vector3 cannonDirection = (Camera.main.transform.forward + Vector3.up * 2.2f).normalized;
        cannonS.rotation = Quaternion.LookRotation(cannonI.up, cannonDirection);
        cannonB.rotation = Quaternion.LookRotation(cannonDirection, cannonS.up);

        // While the cannon opens, the marble is pulled toward the barrel, faster as interiorT
        // grows, and pinned to it after 1. This does not happen during a launch.
        if(interiorT > 0.1f)
        {
            if(mc != null && interiorState != -1)
            {
                Transform marbleT = mc.transform;
                if(interiorT > 1f)
                {
                    marbleT.position = cannonB.position;
                }
                else
                {
                    marbleT.position = Vector3.MoveTowards(marbleT.position, cannonB.position, Time.deltaTime * 10f * (interiorT));
                }
                
            }
        }
    }

    public void ToCannonMode()
	{
        GetComponent<AudioSource>().PlayOneShot(enterCannon);
        mc.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        interiorState = 1;

    }

    public void OnRespawn()
    {
        music.Stop();
        state = KairalState.IDLE;
        theta = 30f;
        mainh = 0f;
        interiorT = 0f;
        interiorState = 0;
        startT = 0f;
        started = false;
        goDownBlocker.SetActive(false);
    }

    public void NotifyHammer(Vector3 position)
    {
        if((position - transform.position).magnitude < 5f)
        {
            music.Stop();
            deathCutscene.StartCutscene();
            Instantiate(deathPrefab, transform.position, transform.rotation).GetComponent<KairalRagdoll>().identifier = identifier;
            Destroy(gameObject);
        }
    }

    public void BeginBattle()
    {
        if (started)
        {
            return;
        }
        started = true;
        everStarted = true;
        startCutscene.StartCutscene();
        GetComponent<DelayShowTitle>().ShowTitle();
        goDownBlocker.SetActive(true);
        Invoke("PlayMusic", 3f);
    }

    public void SetEverStarted()
    {
        everStarted = true;
    }

    void PlayMusic()
    {
        // A reset within three seconds of BeginBattle clears started, so the music stays off.
        if (started)
        {
            music.Play();
        }
    }

    public void TriggerBeginBattle()
    {
        // Only restarts a battle that has started before, either through BeginBattle or
        // SetEverStarted.
        if (everStarted)
        {
            BeginBattle();
        }
    }

    public override string Save()
    {
        return false.ToString();
    }

    public override void Load(string saveData)
    {
        bool.Parse(saveData);
    }
}
