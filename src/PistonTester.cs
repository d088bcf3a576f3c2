/*
 * Invokes callback once, on the first frame this object's local Z is below minZ while every listed
 * piston's local Z is below minZ too; pressed blocks any repeat.
 */
using UnityEngine;
using UnityEngine.Events;

public class PistonTester : MonoBehaviour
{
    public UnityEvent callback;

    public Rigidbody[] pistons;
    public float minZ = -0.7f;
    private bool pressed;

    private void Update()
    {
        if (!pressed && transform.localPosition.z < minZ)
        {
            foreach (Rigidbody r in pistons)
            {
                if (r.transform.localPosition.z >= minZ)
                {
                    return;
                }
            }
            pressed = true;
            callback.Invoke();
        }
    }
}
