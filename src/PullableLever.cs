/*
 * Makes the lever's sound louder as it moves faster and plays a click when it stops abruptly.
 */
using UnityEngine;

public class PullableLever : MonoBehaviour
{
    private Vector3 prevVel = Vector3.zero;
    private AudioSource audioSource;
    private new Rigidbody rigidbody;

    public AudioSource clickSource;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        audioSource.volume = rigidbody.velocity.magnitude;

        // A click needs a speed above 0.3 in one physics step and below 0.1 in the next.
        if(prevVel.magnitude > 0.3f && rigidbody.velocity.magnitude < 0.1f)
            clickSource.Play();

        prevVel = rigidbody.velocity;
    }
}
