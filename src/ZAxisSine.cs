/*
 * Rocks the rigidbody about z with a cubed sine of the given period and sets the AudioSource
 * volume from the same phase, every physics step.
 */
using UnityEngine;

public class ZAxisSine : MonoBehaviour
{
    private Rigidbody rb;
    public float amplitude;
    public float period;

    private float t;

    private AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
        if(audioSource.pitch > 2.5f)
        {
            audioSource.pitch = 3.175f;
        }
    }

    private void FixedUpdate()
    {
        t += Time.deltaTime;
        // Cubing keeps the sign but flattens the curve near zero; at t = period/4 the angle equals
        // amplitude.
        float rot = Mathf.Pow(Mathf.Sin(2 * Mathf.PI * t / period),3) * amplitude;
        rb.MoveRotation(Quaternion.Euler(90, 0, rot));
        // (sin² cos)² is zero at both extremes and at the centre, so the sound peaks mid-swing;
        // period must not be zero.
        float vol = Mathf.Pow(Mathf.Pow(Mathf.Sin(2 * Mathf.PI * t / period),2) * Mathf.Cos(2 * Mathf.PI * t / period), 2);
        audioSource.volume = vol;
    }
}
