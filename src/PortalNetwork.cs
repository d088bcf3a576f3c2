/*
 * SetMarble has to be called before StartPortaling or ComeOut, because both read the marble's
 * MarbleControl and its camera. UpdateNewPortal settles which portal the wait starts at,
 * StartPortaling turns on the camera override, Update then polls the three controls each frame,
 * and ComeOut places the marble, reactivates it and hands the camera back. Only portals that are
 * active and enabled take part, and that set is recomputed on every switch.
 */
using System.Collections.Generic;
using UnityEngine;

//The portals of a level. When the marble respawns while a portal is active, it waits here: the camera looks
//at one active portal, auxiliary 2 and 3 switch to the previous and next one, and auxiliary 1 brings the marble out
public class PortalNetwork : MonoBehaviour
{
    public List<PortalTrigger> portals;
    public string levelTitle;

    private GameObject marble;
    private PortalTrigger currentPortal;
    private bool portaling;

    public void SetMarble(GameObject marble)
    {
        this.marble = marble;
    }

    /// <summary>
    /// Keeps the current portal while it is still active; otherwise takes the first active portal
    /// in list order, or leaves null when none is active.
    /// </summary>
    public void UpdateNewPortal()
    {
        if (currentPortal != null && currentPortal.isActiveAndEnabled)
        {
            return;
        }

        currentPortal = null;
        foreach (PortalTrigger portal in portals)
        {
            if (portal.isActiveAndEnabled)
            {
                currentPortal = portal;
                break;
            }
        }
    }

    public void StartPortaling()
    {
        portaling = true;
        ShowCurrentPortal();
    }

    public bool IsPortaling()
    {
        return portaling;
    }

    public PortalTrigger GetCurrentPortal()
    {
        return currentPortal;
    }

    private void Update()
    {
        if (!portaling)
        {
            return;
        }

        // The three controls are tested separately, so two in one frame both act in this order:
        // back, forward, then out at whichever portal is current by then.
        if (InputSystem.GetControlPressed("Square"))
        {
            SwitchPortal(-1);
        }
        if (InputSystem.GetControlPressed("Triangle"))
        {
            SwitchPortal(1);
        }
        if (InputSystem.GetControlPressed("Cross"))
        {
            ComeOut();
        }
    }

    private List<PortalTrigger> ActivePortals()
    {
        List<PortalTrigger> active = new List<PortalTrigger>();
        foreach (PortalTrigger portal in portals)
        {
            if (portal.isActiveAndEnabled)
            {
                active.Add(portal);
            }
        }
        return active;
    }

    private void SwitchPortal(int offset)
    {
        List<PortalTrigger> active = ActivePortals();
        // Adding active.Count before the modulo keeps the index non-negative: with 3 active
        // portals and the current at 0, offset -1 gives (0 - 1 + 3) % 3 = 2, the last one; a
        // current portal no longer active (IndexOf -1) with offset 1 lands on 0.
        int index = (active.IndexOf(currentPortal) + offset + active.Count) % active.Count;
        currentPortal = active[index];
        ShowCurrentPortal();
    }

    private void ShowCurrentPortal()
    {
        MarbleCamera camera = marble.GetComponent<MarbleControl>().camera;
        Transform portal = currentPortal.transform;
        camera.SetPortalOverlay(true);
        // The switch hint shows only when there is another active portal to cycle to.
        camera.SetPortalSwitch(ActivePortals().Count > 1);
        camera.SetPortalName(currentPortal.name);
        // The camera sits 4 units in front of the portal and 1 above it, looking back at its face.
        camera.EnableOverride(portal.position + portal.forward * 4 + portal.up, Quaternion.LookRotation(-portal.forward, portal.up));
    }

    private void ComeOut()
    {
        portaling = false;
        Transform portal = currentPortal.transform;
        MarbleControl marbleControl = marble.GetComponent<MarbleControl>();
        marbleControl.camera.SetPortalOverlay(false);

        // The marble appears one unit out of the portal's face, and its velocities are zeroed
        // before it is reactivated so it starts at rest.
        marble.transform.position = portal.position + portal.forward;
        Rigidbody body = marble.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        marble.SetActive(true);

        // Atan2(x, z) is the portal's heading about the vertical in radians: a forward of (1, 0,
        // 0) gives π/2. The yaw is set before DisableOverride so the returning camera already
        // faces out of the portal.
        marbleControl.camera.SetYawAndPitch(Mathf.Atan2(portal.forward.x, portal.forward.z), 0.45f);
        marbleControl.camera.DisableOverride();
    }
}
