/*
 * Tilts a platform between 0 and −60 degrees about its local x axis on a 12-second cycle, offset
 * by phase.
 */
using UnityEngine;

public class WigglePlatform : MonoBehaviour
{

    float t;
    public float phase;

    float FourierSquare(float t)
    {
        float sum = 0;
        for (int i = 0; i < 10; i++)
        {
            float n = 2 * i + 1;
            sum += Mathf.Sin(n * 2 * Mathf.PI * t) / n;
        }
        // Sums ten odd harmonics of a square wave, scaled and shifted to swing between about 0 and
        // 1 with period 1 in t.
        return 2.0f / Mathf.PI * sum + 0.5f;
    }

    void Start()
    {
        t = phase;
    }

    void FixedUpdate()
    {
        t += Time.deltaTime / 12f;
        if (t > 12f)
        {
            t -= 12f;
        }

        GetComponent<Rigidbody>().MoveRotation(transform.parent.rotation * Quaternion.Euler(-60f * FourierSquare(t), 0, 0));
    }
    
}
