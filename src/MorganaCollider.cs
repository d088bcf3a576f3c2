/*
 * Passes every collision on a boss part to Morgana. It hands over the MorganaCollider on the
 * collider of the first contact, so Morgana can read isTarget and gun.
 */
using UnityEngine;

public class MorganaCollider : MonoBehaviour
{
    public Morgana morgana;

    public bool isTarget;

    public MorganaGun gun;

    void OnCollisionEnter(Collision collision)
    {
        morgana.ProcessCollision(collision, collision.GetContact(0).thisCollider.GetComponent<MorganaCollider>());
    }
}
