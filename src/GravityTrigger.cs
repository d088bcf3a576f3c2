using UnityEngine;

//A zone of its own gravity: the marble inside takes its direction and strength (back to plain down when it
//leaves), other falling bodies are pulled the zone's way instead of the world's. A strength of 1 is normal gravity
public class GravityTrigger : MonoBehaviour
{
    public Vector3 gravityDirection = Vector3.down;
    public float gravityStrength = 1;

    //The acceleration a falling body gets at p: that of the zone it is in, or the world's
    public static Vector3 GetGravityAtPoint(Vector3 p)
    {
        foreach (Collider c in Physics.OverlapSphere(p, 0.01f, ~0, QueryTriggerInteraction.Collide))
        {
            GravityTrigger zone = c.GetComponent<GravityTrigger>();
            if (zone != null && zone.isActiveAndEnabled)
            {
                return zone.GetGravity();
            }
        }
        return Physics.gravity;
    }

    private Vector3 GetGravity()
    {
        return gravityDirection.normalized * gravityStrength * Physics.gravity.magnitude;
    }

    private void OnTriggerStay(Collider other)
    {
        //A body is pulled once, through its solid collider
        if (!enabled || other.isTrigger)
        {
            return;
        }
        MarbleControl marble = other.GetComponent<MarbleControl>();
        if (marble != null)
        {
            marble.gravityDirection = gravityDirection.normalized;
            marble.gravityStrength = gravityStrength;
            return;
        }
        Rigidbody body = other.attachedRigidbody;
        if (body != null && body.useGravity && !body.isKinematic)
        {
            body.AddForce(GetGravity() - Physics.gravity, ForceMode.Acceleration);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        MarbleControl marble = other.GetComponent<MarbleControl>();
        if (marble != null)
        {
            marble.gravityDirection = Vector3.down;
            marble.gravityStrength = 1;
        }
    }
}
