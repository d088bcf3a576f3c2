/*
 * Trigger volume that forwards marble entries, tagged LEFT, RIGHT or CLEAR, to a shared
 * StealthTeleportControl.
 */
using UnityEngine;

public class StealthTeleport : MonoBehaviour
{
    public enum TriggerType { LEFT, RIGHT, CLEAR}

    public TriggerType type;

    public StealthTeleportControl control;

    void OnTriggerEnter(Collider other)
    {
        MarbleControl mc = other.GetComponent<MarbleControl>();

        if(mc != null)
        {
            control.Notify(other, type);
        }
    }
}
