/*
 * Runs the platform through a 6-second timeline: up 10 units in 1 s, held until 5 s, back down by
 * 6 s, then idle.
 */
using UnityEngine;

public class GoUpPlatform : MonoBehaviour
{
    public Rigidbody platform;

    private float upTime = 4f;

    private float t;

    private float initialY;

    void Start()
    {
        t = upTime + 2f;

        initialY = platform.position.y;
    }

    void FixedUpdate()
    {
        float oldT = t;
        if(t < upTime + 2f)
            t += Time.deltaTime;

        if(t > upTime + 1f && oldT <= upTime + 1f)
            GetComponent<AudioSource>().Play();

        float currentY = initialY;
        if(t < 1f)
            currentY += t * 10f;
        else if(t < upTime + 1f)
            currentY += 10f;
        else if(t < upTime + 2f)
            currentY += ((upTime + 2f) - t) * 10f;

        float currentX = platform.position.x;
        float currentZ = platform.position.z;

        platform.MovePosition(new Vector3(currentX, currentY, currentZ));
    }

    public void Activate()
    {
        // An idle t is exactly 6 after Start, which the last branch catches, or slightly over
        // after overshoot, which this branch catches; both restart from 0 with sound.
        if(t > upTime + 2f)
        {
            t = 0f;
            GetComponent<AudioSource>().Play();
        }
        else if(t > 1f && t < upTime + 1f)
        {
            t = 1f;
        }
        else if(t >= upTime + 1f && t <= upTime + 2f)
        {
            GetComponent<AudioSource>().Play();
            // Mirroring t while descending keeps the height: t 5.4 at +6 becomes t 0.6 at +6, so
            // the platform rises again.
            t = upTime + 2f - t;
        }
    }
}
