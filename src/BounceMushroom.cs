/*
 * Drives a damped spring on the pad's horizontal scale. A body landing on the pad's upper side
 * kicks that spring and is launched along the pad's up axis.
 */
using UnityEngine;

public class BounceMushroom : MonoBehaviour {

    float scaleDis;
    float scaleVel;
    public float impulse = 20;
    void Update () {
        transform.localScale = new Vector3(scaleDis + 1, 1, scaleDis + 1);
        // Stiffness 200 and damping 10 pull scaleDis back to 0, so the squash from a hit dies out.
        float springAccel = -200 * scaleDis - 10 * scaleVel;
        scaleVel += Time.deltaTime * springAccel;
        scaleDis += Time.deltaTime * scaleVel;
    }

    void OnCollisionEnter(Collision collision)
    {
        Rigidbody rb = collision.collider.attachedRigidbody;
        Vector3 padUp = transform.up;
        // Only a body whose centre is more than one unit above the pad along its up axis is
        // launched. Side hits still play the sound.
        if(Vector3.Dot(rb.position - transform.position, padUp) > 1)
        {
            scaleVel = 5;
            rb.velocity = padUp * impulse;
        }
        GetComponent<AudioSource>().spatialBlend = 0.3f;
        GetComponent<AudioSource>().Play();
    }
}
