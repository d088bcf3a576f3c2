/*
 * When the marble touches the cart after the cart has been still for at least two seconds, this
 * calls HammerTime on the rail ends at the track end where it is parked. A percentage below 1e-4
 * counts as the start and above 0.9999 as the end.
 */
using UnityEngine;

public class MinecartTrigger : MonoBehaviour
{
    public Minecart minecart;
    public RailEnd[] railStarts;
    public RailEnd[] railEnds;

    void OnTriggerEnter(Collider other)
    {
        MarbleControl marble = other.GetComponent<MarbleControl>();
        if (marble == null) { return; }

        if (minecart.GetMoveTimer() < 2.0f) { return; }

        if (minecart.GetPercentage() < 1.0e-4f)
        {
            foreach (RailEnd r in railStarts)
            {
                r.HammerTime();
            }
        }
        else if (minecart.GetPercentage() > 0.9999f)
        {
            foreach (RailEnd r in railEnds)
            {
                r.HammerTime();
            }
        }
    }
}
