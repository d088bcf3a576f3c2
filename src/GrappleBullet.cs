/*
 * Flies a grapple projectile. On its first hit on a surface whose material allows grappling, it
 * spawns a pivot attached to that surface and hands it to GrapplePower.Grapple, which builds the
 * chain. While flying, it turns to face its velocity and shortens its life when the line back to
 * the marble is blocked.
 */
using UnityEngine;

public class GrappleBullet : MonoBehaviour
{
    float destroyTimer = 100f;

    public GameObject pivot;
    public GrapplePower gp;

    bool collided;
    void Update()
    {
        // Rotates forward onto the velocity while keeping the rest of the current orientation.
        transform.rotation = Quaternion.FromToRotation(transform.forward, GetComponent<Rigidbody>().velocity) * transform.rotation;

        // If there is something stopping the grapple, just destroy
        Transform marble = gp.transform;
        RaycastHit rh;
        // Casts from the marble to the bullet over exactly their distance, ignoring hits on the
        // bullet's own body. Each blocked frame resets the remaining life to 0.2 s, far below the
        // 100 s default.
        if (Physics.Raycast(marble.position, transform.position - marble.position, out rh, (transform.position - marble.position).magnitude)
            && rh.collider.attachedRigidbody != GetComponent<Rigidbody>())
        {
            destroyTimer = 0.2f;
        }

        destroyTimer -= Time.deltaTime;

        if (destroyTimer < 0f)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            return;
        }

        SonicSurface surface = collision.collider.GetComponent<SonicSurface>();

        if (surface == null)
        {
            return;
        }
        
        if (!surface.material.allowsGrapple)
        {
            return;
        }
        
        // Set before attaching, so a later contact arriving before the deferred Destroy cannot
        // spawn a second pivot.
        if (collided)
        {
            return;
        }

        collided = true;

        GameObject hitPivot;
        // On a Conveyor the pivot is parented and registered with the conveyor. On a rigidbody it
        // becomes dynamic and is held by a FixedJoint. On anything else it is just parented.
        if (collision.collider.GetComponent<Conveyor>() != null)
        {
            hitPivot = Instantiate(pivot, transform.position, transform.rotation);

            hitPivot.transform.parent = collision.collider.transform;
            collision.collider.GetComponent<Conveyor>().RegisterChild(hitPivot.transform);
        }
        else if (collision.collider.attachedRigidbody != null)
        {
            hitPivot = Instantiate(pivot, transform.position, transform.rotation);

            hitPivot.GetComponent<Rigidbody>().isKinematic = false;
            hitPivot.AddComponent<FixedJoint>().connectedBody = collision.collider.attachedRigidbody;
            BecomesRealWhenGrabbed brwg = collision.collider.attachedRigidbody.GetComponent<BecomesRealWhenGrabbed>();
            if (brwg != null)
            {
                brwg.BecomeReal();
            }
        }
        else
        {
            hitPivot = Instantiate(pivot, transform.position, transform.rotation);
            hitPivot.transform.parent = collision.collider.transform;
        }

        gp.Grapple(hitPivot.GetComponent<Rigidbody>());

        Destroy(gameObject);
    }
}
