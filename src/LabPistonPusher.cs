/*
 * Once activated, loops a wall every 3.365148 s: it rises from 8 to 4 units below this transform,
 * holds for 1 s, sinks back over 1 s and rests for 1 s, with a sound at activation and at each
 * restart.
 */
using UnityEngine;

public class LabPistonPusher : Saveable
{
    public Rigidbody wall;

    private float t;
    private bool active;

    private void FixedUpdate()
    {
        if (active)
        {
            t += Time.deltaTime;
        }

        float offset = 0;
        if (t < 0.365148f)
        {
            // 30 t² reaches 4 at t = 0.365148, since 30 × 0.365148² ≈ 4, so the rise joins the
            // hold without a jump.
            offset = 30 * t * t;
        }
        else if (t < 1.365148f)
        {
            offset = 4;
        }
        else if (t < 2.365148f)
        {
            offset = (2.365148f - t) * 4;
        }
        else
        {
            offset = 0;
        }

        if (t > 3.365148f)
        {
            t = 0;

            GetComponent<AudioSource>().Play();
        }

        wall.MovePosition(transform.position + (-8 + offset) * Vector3.up);
    }

    public void Activate()
    {
        active = true;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Only the active flag is stored, so a loaded piston restarts its cycle at t = 0.
    /// </summary>
    public override string Save()
    {
        return active.ToString();
    }
    public override void Load(string saveData)
    {
        active = bool.Parse(saveData);
    }
}
