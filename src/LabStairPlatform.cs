/*
 * Slides a platform between local x 0 and 1.8 at five units of t per second. Activate and
 * Deactivate set the direction and play a sound, but only after delay seconds.
 */
using UnityEngine;

public class LabStairPlatform : MonoBehaviour
{
    public Transform platform;
    public float delay;

    private int dir = -1;
    private float t;

    void Update()
    {
        t += Time.deltaTime * dir * 5;
        t = Mathf.Clamp01(t);

        platform.localPosition = Vector3.right * (1.8f * t);
    }

    public void Activate()
    {
        // Invoke finds the method by its name string, so renaming RealActivate or RealDeactivate
        // stops these calls from reaching them.
        Invoke("RealActivate", delay);
    }

    public void Deactivate()
    {
        Invoke("RealDeactivate", delay);
    }

    private void RealActivate()
    {
        dir = 1;
        GetComponent<AudioSource>().Play();
    }

    private void RealDeactivate()
    {
        dir = -1;
        GetComponent<AudioSource>().Play();
    }
}
