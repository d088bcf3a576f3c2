/*
 * Kills the marble riding the cart when the cart's MinecartTrigger enters this trigger, unless the
 * cart dodges. Jumping spikes need a jump height of 0.1. Other spikes need tilt beyond 0.5 toward
 * the required side, or below -0.5 when mustTiltRight is false.
 */
using UnityEngine;

public class MinecartSpikes : MonoBehaviour
{
    public bool mustTiltRight;
    public bool isJumping;

    void OnTriggerEnter(Collider other)
    {
        MinecartTrigger minecartTrigger = other.GetComponent<MinecartTrigger>();
        if (minecartTrigger == null) { return; }
        float tilt = minecartTrigger.minecart.GetTilt();
        float jumpHeight = minecartTrigger.minecart.GetJumpHeight();
        bool die = false;

        if (isJumping)
        {
            // A height of 0.1 holds only while jumpT lies between about 0.0101 and 0.9899.
            if (jumpHeight < 0.1f)
            {
                die = true;
            }
        }
        else
        {
            if (!mustTiltRight && tilt > -0.5f)
            {
                die = true;
            }
            if (mustTiltRight && tilt < 0.5f)
            {
                die = true;
            }
        }

        if (die && minecartTrigger.minecart.HasMarble())
        {
            Camera.main.GetComponent<MarbleCamera>().marble.Explode(false);
        }
    }
}
