/*
 * Moves the rigidbody around a closed loop in its parent's space once every 10 seconds, with phase
 * offsetting the start, and sets the sound volume from speed.
 */
using UnityEngine;

public class LabFastPlatform : MonoBehaviour {
    public float phase;

    private float t;

    private float Smooth01(float t) {
        return -2 * t * t * t + 3 * t * t;
    }

    /// <summary>
    /// Eases from 0 to 1 with zero slope at both ends but arrives late: SmoothLate01(0.5) is 1/3.
    /// </summary>
    private float SmoothLate01(float t) {
        return (-8 * t * t * t * t + 10 * t * t * t + t * t) / 3;
    }

    private Vector3 GetLocalPosition(float t) {
        Vector3 a = new Vector3(-6, 0, 0);
        Vector3 b = new Vector3(-50, 0, 0);
        Vector3 c = new Vector3(-50, 0, -4);
        Vector3 d = new Vector3(-6, 0, -4);
        // The long run from a to b takes 8 of the 10 seconds; the return goes via c and d.
        if (t < 0.8f) {
            return Vector3.Lerp(a, b, SmoothLate01(t / 0.8f));
        } else if (t < 0.82f) {
            return Vector3.Lerp(b, c, Smooth01((t - 0.8f) / 0.02f));
        } else if (t < 0.98f) {
            return Vector3.Lerp(c, d, Smooth01((t - 0.82f) / 0.16f));
        } else {
            return Vector3.Lerp(d, a, Smooth01((t - 0.98f) / 0.02f));
        }
    }

    void Start() {
        t = phase;
    }

    void FixedUpdate() {
        t += Time.deltaTime / 10;
        if (t >= 1) {
            t--;
        }
        GetComponent<Rigidbody>().MovePosition(transform.parent.TransformPoint(GetLocalPosition(t)));
        GetComponent<AudioSource>().volume = GetComponent<Rigidbody>().velocity.magnitude / 50;
    }
}
