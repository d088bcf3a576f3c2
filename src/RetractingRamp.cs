/*
 * A ramp that, once activated, cycles every eight seconds between a retracted and an extended
 * position. Activate stores the start time, and FixedUpdate derives the cycle phase from it,
 * offset by phase. Before activation the ramp stays retracted. The save records only whether it
 * was activated, so a load restarts the cycle from the load time.
 */
using UnityEngine;

public class RetractingRamp : Saveable
{
    public float phase;
    private float startTime = -1;
    private Rigidbody rb;
    private Vector3 firstPosition;
    private Vector3 secondPosition;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Retracted is 4 units along the parent's negative x; extended is the parent's origin.
        firstPosition = transform.parent.TransformPoint(new Vector3(-4f, 0f, 0f));
        secondPosition = transform.parent.TransformPoint(Vector3.zero);
    }

    void FixedUpdate()
    {
        // This is the fraction of the eight-second cycle: with phase 0, 3 s after activation gives
        // 0.375.
        float cyclePhase = ((Time.time - startTime) - phase) % 8f / 8f;

        float prevCyclePhase = ((Time.time - Time.deltaTime - startTime) - phase) % 8f / 8f;



        if (startTime >= 0f)
        {
            // A sound plays when a new cycle starts (phase wrapping from near 1 to near 0) and
            // when retraction begins (crossing 0.5).
            if ((cyclePhase < 0.125f && prevCyclePhase > 0.875f) || (cyclePhase > 0.5f && prevCyclePhase <= 0.5f))
            {
                GetComponent<AudioSource>().Play();
            }

        }
        if(startTime < 0f) cyclePhase = 0f;

        float ramp = 0f;

        // Profile: it extends linearly over 0-1 s, holds until 4 s, retracts over 4-5 s, and stays
        // retracted until 8 s.
        if(cyclePhase < 0.125f)
        {
            ramp = cyclePhase * 8f;
        }
        else if(cyclePhase < 0.5f)
        {
            ramp = 1f;
        }
        else if(cyclePhase < 0.625f)
        {
            ramp = 8 * (0.625f - cyclePhase);
        }
        else
        {
            ramp = 0f;
        }

        rb.MovePosition(Vector3.Lerp(firstPosition, secondPosition, ramp));
    }

    public void Activate()
    {
        startTime = Time.time;
    }

    public override string Save()
    {
        return (startTime >= 0).ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData)) Activate();
    }
}
