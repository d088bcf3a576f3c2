/*
 * Reports whether this piston is pushed in, meaning its local Z is below minZ. On the frame it
 * first crosses in, each piston in pistonsToForce gets an impulse of 5 along this object's
 * negative up axis. SetSwitched lets loading code set the state directly.
 */
using UnityEngine;

public class PistonUnswitcher : HasBoolean
{
    public Rigidbody[] pistonsToForce;
    public float minZ = -0.7f;
    private bool switched;

    private void Update()
    {
        if (!switched && transform.localPosition.z < minZ)
        {
            foreach (Rigidbody r in pistonsToForce)
            {
                r.AddForce(-transform.up * 5.0f, ForceMode.Impulse);
            }
        }

        switched = transform.localPosition.z < minZ;
    }

    public bool IsSwitched()
    {
        return switched;
    }

    public override bool GetBoolValue()
    {
        return switched;
    }

    public void SetSwitched(bool s)
    {
        switched = s;
    }
}
