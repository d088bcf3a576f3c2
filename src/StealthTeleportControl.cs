/*
 * Teleports the marble's rigidbody by a fixed offset when it goes from a LEFT trigger to a RIGHT
 * one, or the reverse; CLEAR triggers and repeated sides move nothing and only update the
 * remembered side.
 */
using UnityEngine;
using UnityEngine.Events;

public class StealthTeleportControl : MonoBehaviour
{
    public Vector3 leftOffset;
    public Vector3 rightOffset;

    /// <summary>
    /// Starts as CLEAR, so the first trigger entered never teleports.
    /// </summary>
    private StealthTeleport.TriggerType lastType = StealthTeleport.TriggerType.CLEAR;

    public void Notify(Collider other, StealthTeleport.TriggerType type)
    {
        Debug.Log(type);
        Rigidbody rb = other.GetComponent<Rigidbody>();

        if(type == StealthTeleport.TriggerType.RIGHT && lastType == StealthTeleport.TriggerType.LEFT)
        {
            rb.position = rb.position + rightOffset;
        }
        else if(type == StealthTeleport.TriggerType.LEFT && lastType == StealthTeleport.TriggerType.RIGHT)
        {
            rb.position = rb.position + leftOffset;
        }

        lastType = type;
    }
}
