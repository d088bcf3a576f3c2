/*
 * Drives a pendulum that first swings freely under physics and, once it has enough energy,
 * switches to a scripted kinematic swing. In dynamic mode it applies its own downward
 * acceleration, advances a capped phase and checks energy whenever the centre of mass crosses z =
 * 0. Passing 2000 starts the scripted swing and ActivatePendulum's lights, cutscene, voice and
 * music. GetPendulumT gives the phase of whichever mode runs, and Save/Load keep only whether the
 * scripted swing was reached.
 */
using UnityEngine;

public class Pendulum : Saveable
{
    public GameObject lights;

    public Cutscene cutscene;
    public VoiceOver voiceOver;
    public AudioSource music;

    private Rigidbody rb;
    private float prevZSgn;
    private float t;

    void Start ()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if(dynamicMode)
        {
            // The phase advances a quarter cycle every 2 seconds but never past maxTrackedT.
            trackedT = Mathf.Min(trackedT + Time.deltaTime / 8f, maxTrackedT);

            // The cap rises only while the mass is above 38.3; for trackedT 0.3 the cap becomes
            // ceil(1.1)/2 + 0.25 = 1.25.
            if(rb.worldCenterOfMass.y > 38.3f)
                maxTrackedT = Mathf.Ceil((trackedT + 0.25f) * 2f) / 2f + 0.25f;

            rb.AddForce(-Vector3.up * 34.7f, ForceMode.Acceleration);

            float v = 0.5f * rb.mass * rb.velocity.sqrMagnitude,
                w = 0.5f * rb.inertiaTensor.y * rb.angularVelocity.sqrMagnitude,
                p = rb.mass * 34.7f * rb.worldCenterOfMass.y - 25000f;

            float totalEnergy = v + w + p;

            if(Mathf.Sign(rb.worldCenterOfMass.z) != prevZSgn)
            {
                if(totalEnergy > 100f)
                    GetComponent<AudioSource>().Play();

                if(totalEnergy > 2000f)
                {
                    dynamicMode = false;
                    // A crossing from positive z starts the sine on its descending half instead of
                    // its rising half.
                    if(prevZSgn > 0f)
                       t = 0.5f;
                    rb.isKinematic = true;
                    ActivatePendulum();
                }
            }

            prevZSgn = Mathf.Sign(rb.worldCenterOfMass.z);

        }
        else
        {
            t += Time.deltaTime / 8f;
            float u = Mathf.Sin(t * 2f * Mathf.PI);

            rb.MoveRotation(Quaternion.Euler(90f - 20f * u, 0f, 270f));

            if(Mathf.Sign(rb.worldCenterOfMass.z) != prevZSgn)
                GetComponent<AudioSource>().Play();

            prevZSgn = Mathf.Sign(rb.worldCenterOfMass.z);
        }
    }

    public float GetPendulumT()
    {
        if(!dynamicMode)
            return t;
        else
            return trackedT;
    }

    private void ActivatePendulum()
    {
        RenderSettings.fog = false;

        lights.SetActive(true);

        cutscene.StartCutscene();
        voiceOver.StartAudioClip();
        music.Play();
    }

    public override string Save()
    {
        return (!dynamicMode).ToString();
    }

    public override void Load(string saveData)
    {
        if(bool.Parse(saveData))
        {
            RenderSettings.fog = false;

            lights.SetActive(true);

            music.Play();

            dynamicMode = false;
            GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    private bool dynamicMode = true;
    private float trackedT = 0.25f;
    private float maxTrackedT = 0.25f;
}
