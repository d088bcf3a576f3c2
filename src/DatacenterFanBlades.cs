/*
 * Spins fan blades at four turns per second and brings them to rest once StopBlades is called.
 * stoppingT holds the state: −2 spinning, −1 stop requested, 0 to 2 slowing, 2 stopped. Spinning
 * or waiting blades blow up the marbles they hit. Only the stopped state is saved.
 */
using UnityEngine;

public class DatacenterFanBlades : Saveable
{
    private float rotAngle;

    private new Rigidbody rigidbody;

    private float stoppingT = -2f;
    public Cutscene cutscene;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        rotAngle = 0f;
    }

    void OnCollisionEnter(Collision collision)
    {
        if(stoppingT >= 0f)
            return;

        MarbleControl mc = collision.collider.GetComponent<MarbleControl>();
        if(mc != null)
        {
            mc.Explode(false);
        }
        else
        {
            mc = collision.collider.GetComponentInParent<MarbleControl>();
            if(mc != null)
                mc.PopBubble();
        }
    }

    void FixedUpdate()
    {
        float spinSpeed = 1440f;

        if(stoppingT < -0.5f)
        {
            rotAngle += spinSpeed * Time.deltaTime;

            // A stop request waits for the angle to pass 360°, so slowing always starts from 0°.
            if(stoppingT > -1.5f && rotAngle > 360f)
            {
                rotAngle = 0f;
                stoppingT = 0f;
            }

            if(rotAngle > 360f)
               rotAngle -= 360f;
        }
        else
        {
            stoppingT += Time.deltaTime;

            if(stoppingT > 2f)
                stoppingT = 2f;

            // The angle 1440s − 360s² slows linearly to zero at s = 2 and ends at 1440°, four
            // whole turns, back in the start pose.
            rotAngle = stoppingT * 1440f - stoppingT * stoppingT * 360f;

            spinSpeed = 1440f - 720f * stoppingT;
        }

        GetComponent<AudioSource>().pitch = spinSpeed / 1440f;

        rigidbody.MoveRotation(Quaternion.AngleAxis(rotAngle, Vector3.up) * Quaternion.AngleAxis(-90f, Vector3.right));
    }

    public void StopBlades()
    {
        if(stoppingT >= 0f)
            return;

        if(cutscene != null)
            cutscene.StartCutscene();

        stoppingT = -1f;
    }

    public override string Save()
    {
        return (stoppingT >= 0f).ToString();
    }

    public override void Load(string saveData)
    {
        // Loading skips the cutscene and leaves the blades at rest in the start pose.
        if(bool.Parse(saveData))
            stoppingT = 2f;
    }
}
