/*
 * Docks the player's marble in a machine for the upgrade menu. BeginGrab takes the marble, points
 * its camera at cameraPos and opens the "marblelab" menu. Update then advances grabT, which drives
 * the spikes, a sliding mount, a tilting ring and an arm, while three frames turn the held marble
 * toward a panel. While the Upgrades menu is shown, the selected upgrade's module picks that
 * panel, and closing the menu ends the grab. BeginArmAnim, called after a purchase or toggle,
 * plays a two-second arm push and material pulse and tints the marble until Update restores its
 * base color.
 */
using UnityEngine;

public class GimbalAnimation : MonoBehaviour
{
    [Range(0, 1)]
    public float spikeT = 0;
    [Range(0, 1)]
    public float slideOutT = 0;
    
    public Vector3 eulerAngles;
    private Vector3 eulerAnglesA;
    private Vector3 eulerAnglesB;
    private float angleT;
    private int angleDir = 0;
    
    public Transform mountOrigin;
    public Transform gimbalRingOrigin;
    public Transform yFrame;
    public Transform xyFrame;
    public Transform xyzFrame;
    public Transform[] spikes;
    public Transform marbleArm;
    
    private float armT = 0;
    private float targetArmT = 0;

    public Transform cameraPos;
    
    private Transform ballGrabbed = null;
    private float grabT;
    
    public Material ballMaterial;
    private float armAnimT = 1;
    private int materialDir = 1;

    /// <summary>
    /// Smoothstep 3t²−2t³ maps 0 to 0, 1 to 1 and 0.5 to 0.5, with zero slope at both ends, so
    /// turns ease in and out.
    /// </summary>
    private float Smooth01(float t)
    {
        return -2*t*t*t + 3*t*t;
    }

    /// <summary>
    /// Null, empty and unrecognised names all give panel 0, the resting pose. Known names use 1–6
    /// and 13–18, the two ranges that GetEulerForPanel places on opposite sides.
    /// </summary>
    private int GetPanelIndex(string moduleName)
    {
        if (moduleName == "")
            return 0;
        if (moduleName == null)
            return 0;
        
        if (moduleName == "jump") return 1;
        if (moduleName == "shoot") return 2;
        if (moduleName == "shadow") return 3;
        if (moduleName == "glue") return 4;
        if (moduleName == "pause") return 5;
        if (moduleName == "rocket") return 6;
        
        if (moduleName == "blast") return 13;
        if (moduleName == "glider") return 14;
        if (moduleName == "ethereal") return 15;
        if (moduleName == "teleport") return 16;
        if (moduleName == "grapple") return 17;
        if (moduleName == "bubble") return 18;
        
        return 0;
    }

    private Vector3 GetEulerForPanel(int panelIndex)
    {
        if (panelIndex == 0) return new Vector3(90, 0, 0);
        
        // Panels 1–6 (j = 0) get an extra 180° flip about x, while panels above 12 (j = 1) get
        // 180° more yaw instead. Each step of i adds 60° of yaw. For panel 2, i = 1, so yaw is
        // 150, then comes the 180° flip and finally the −40° tilt.
        int i = panelIndex-1;
        int j = panelIndex > 12 ? 1 : 0;
        
        return (
            Quaternion.Euler(-40, 0, 0) * Quaternion.Euler(180 * (1-j), 0, 0) * Quaternion.Euler(0, 90 + 180*j + 60*i, 0)
        ).eulerAngles;
    }

    void SetNextEulerAngles(Vector3 newAngles)
    {
        // Repeating the current target is ignored, so Update can call this every frame while an
        // upgrade is selected without restarting the turn. A new target starts from the present
        // interpolated angles, so nothing jumps. angleDir 0 holds the turn still until a caller or
        // Update sets it to 1.
        if (newAngles == eulerAnglesB) return;
        angleT = 0;
        angleDir = 0;
        eulerAnglesA = eulerAngles;
        eulerAnglesB = newAngles;
    }

    // Start is called before the first frame update
    void Start()
    {
        eulerAngles = new Vector3(90, 0, 0);
        SetNextEulerAngles(eulerAngles);
    }

    public void BeginGrab()
    {
        if (ballGrabbed != null) return;
        
        // Without a marble the grab does nothing and ballGrabbed stays null.
        MarbleControl mc = FindObjectOfType<MarbleControl>();
        if (mc == null) return;
        ballGrabbed = mc.transform;
        
        mc.DisableControls();
        mc.camera.EnableOverride(cameraPos);
        mc.camera.SetSpeedMod(1);
        OverlayCamera.gamePauseEnabled = false;
        FindObjectOfType<OverlayCamera>().MenuOutsidePause("marblelab");

        // Panel 0 is (90,0,0), the pose Start sets. The turn waits until grabT passes 0.2.
        SetNextEulerAngles(GetEulerForPanel(0));
    }

    public void EndGrab()
    {
        if (ballGrabbed == null) return;
        
        MarbleControl mc = ballGrabbed.GetComponent<MarbleControl>();
        if (mc == null) return;
        
        mc.EnableControls();
        mc.camera.DisableOverride();
        OverlayCamera.gamePauseEnabled = true;
        
        ballGrabbed = null;
        
        SetNextEulerAngles(new Vector3(90, 0, 0));
        // Unlike a grab, the return turn starts at once and runs while the arm retracts and the
        // mount slides back.
        angleDir = 1;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (ballGrabbed != null)
        {
            // grabT climbs or falls at one unit per second within 0..1 and is the one clock for
            // both the dock-in and dock-out sequences below.
            grabT += Time.deltaTime;
            if (grabT > 0.2f) angleDir = 1;
            if (grabT > 1) grabT = 1;
        }
        else
        {
            grabT -= Time.deltaTime;
            if (grabT < 0) grabT = 0;
        }

        // armAnimT runs from 0 to 1 over two seconds after BeginArmAnim. Once it finishes, the
        // held marble's color is reset to its base color every frame, so the module tint lasts
        // only for the animation.
        if (armAnimT < 1) armAnimT += Time.deltaTime/2;
        else if (ballGrabbed != null)
        {
            ballGrabbed.GetComponent<MarbleColor>().targetColor = 
                ballGrabbed.GetComponent<MarbleControl>().GetBaseColor();
        }
        
        armT = Mathf.MoveTowards(armT, targetArmT, Time.deltaTime);
        // The pulse ramps up as armAnimT goes 0.2→0.3, is full until 0.7 and falls back to 0 at
        // 0.8. materialDir gives it a negative sign when disabling.
        ballMaterial.SetFloat("_PulseEffect", materialDir * Mathf.Clamp01(3 - Mathf.Abs(10*armAnimT-5)));
        marbleArm.gameObject.SetActive(grabT > 0.5f);
        // Arm x starts at 3 and reaches 1 as grabT goes 0.5→1. It pulls in further by armT (0.5 in
        // the Upgrades menu), and by up to 0.5 more during the arm animation, at full depth for
        // armAnimT 0.2–0.8.
        marbleArm.localPosition = Vector3.right * (3 
                                                 - 2*Mathf.Clamp01(grabT*2-1) 
                                                 - armT
                                                 - 0.5f*Mathf.Clamp01(2.5f - Mathf.Abs(5*armAnimT-2.5f)));
        
        // At 1.5 per second a turn takes about 0.67 s. angleDir 0 freezes it.
        angleT = Mathf.Clamp01(angleT + Time.deltaTime*1.5f * angleDir);
        eulerAngles = Vector3.Lerp(eulerAnglesA, eulerAnglesB, Smooth01(angleT));

        // The spikes extend while grabT goes 0–0.1. Over 0.1–1 the mount slides from z 8 to 0 and
        // the ring tips from 0° to 90°. Dock-out runs the same path backward.
        spikeT = Mathf.Clamp01(grabT / 0.1f);
        slideOutT = Mathf.Clamp01((grabT - 0.1f) / 0.9f);

        foreach (Transform t in spikes)
        {
            t.localPosition = Vector3.forward * (-1 + spikeT);
        }
        
        mountOrigin.localPosition = Vector3.forward * (8 - (8*slideOutT));
        gimbalRingOrigin.localEulerAngles = Vector3.right * (90*slideOutT);

        // The frames take the yaw alone, then pitch and yaw, then all three axes, splitting one
        // Euler rotation across separate rings.
        yFrame.localEulerAngles = Vector3.Scale(eulerAngles, new Vector3(0, 1, 0));
        xyFrame.localEulerAngles = Vector3.Scale(eulerAngles, new Vector3(1, 1, 0));
        xyzFrame.localEulerAngles = Vector3.Scale(eulerAngles, new Vector3(1, 1, 1));

        if (ballGrabbed != null)
        {
            // The marble is pinned to the innermost frame's pose every frame, overriding its own
            // motion while held.
            ballGrabbed.position = xyzFrame.position;
            ballGrabbed.rotation = xyzFrame.rotation;

            if (OverlayCamera.currentMenu == null)
            {
                // Returning stops the rest of this frame's update once the marble is released.
                EndGrab();
                return;
            }
            
            if (OverlayCamera.currentMenu.name.Contains("Upgrades"))
            {
                targetArmT = 0.5f;
                // An index of −1, meaning the option is not an upgrade, leaves the orientation
                // unchanged.
                MenuOption selected = OverlayCamera.currentMenu.options[OverlayCamera.currentMenu.selectedIndex];
                UpgradePurchaseManager upm = FindObjectOfType<UpgradePurchaseManager>();
                int upgradeIndex = upm.GetPurchaseIndexFromMenuOption(selected);
                if (upgradeIndex >= 0)
                {
                    string moduleName = upm.upgrades[upgradeIndex].moduleName;
                    int panelIndex = GetPanelIndex(moduleName);
                    SetNextEulerAngles(GetEulerForPanel(panelIndex));
                    angleDir = 1;
                }
            }
            else targetArmT = 0;
        }
    }

    public void BeginArmAnim(Color? moduleColor, bool isDisabling)
    {
        armAnimT = 0;
        if (moduleColor != null)
        {
            // A non-null color requires a held marble. Null leaves the marble's color alone.
            ballGrabbed.GetComponent<MarbleColor>().targetColor = moduleColor.Value;
        }

        // The disabling direction flips the sign of the material pulse in Update.
        materialDir = isDisabling ? -1 : 1;
    }
}
