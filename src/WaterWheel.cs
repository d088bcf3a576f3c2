/*
 * Once activated, the water wheel sinks at ySpeed to destY, then spins about its local X axis at a
 * speed that eases toward destRotSpeed. Activation happens once: it fires the meter's callback,
 * starts lighting the meter after meterDelay, and raises extraCallback. The save is the activated
 * flag, and loading true jumps to the final height, full spin speed and a fully lit meter.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaterWheel : Saveable
{
    public float destY = -7.5f;
    public float ySpeed = 3;
    public float destRotSpeed = 90;
    public float approachRate = 1;

    public WheelMeter meter;
    public float meterDelay = 3;

    private bool activated;
    private float rotSpeed;
    private float rotX;

    public UnityEvent extraCallback;

    private void Update()
    {
        if (activated)
        {
            float y = transform.localPosition.y;
            y = Mathf.Max(destY, y - ySpeed * Time.deltaTime);
            transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);

            // Spinning starts within 1.5 units of destY, before the descent ends.
            if (y - destY < 1.5f)
            {
                // Speed closes approachRate times the gap per second, capped at the target; a gap
                // of 90 at rate 1 with a 0.02 s step adds 1.8.
                rotSpeed = Mathf.Min(destRotSpeed, rotSpeed + approachRate * (destRotSpeed - rotSpeed) * Time.deltaTime);
                rotX += rotSpeed * Time.deltaTime;
                transform.localRotation = Quaternion.Euler(-rotX, 0, 0);
            }
        }
    }

    public void DoWaterStuff()
    {
        if (activated) return;

        activated = true;

        meter.callback.Invoke();
        // The named Invoke starts the meter's chain of LightSegment calls after the delay.
        meter.Invoke("LightSegment", meterDelay);

        extraCallback.Invoke();
    }

    public override string Save()
    {
        return activated.ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            activated = true;
            transform.localPosition = new Vector3(transform.localPosition.x, destY, transform.localPosition.z);
            rotSpeed = destRotSpeed;
            meter.LightAllSegments();
        }
    }
}
