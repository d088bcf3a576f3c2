/*
 * Drives a third-person camera that orbits a marble, and also handles screenshots, free flight,
 * scripted override shots, a look-at mode and portal HUD text. Each Update first does screenshot
 * and timer bookkeeping, then runs one mode in priority order: override, look, free flight, or
 * else normal follow; the first three return early. Normal follow sphere-casts from the marble to
 * place the camera clear of geometry, then eases toward that spot by looseness. It then turns
 * input into marbleLookingRotation for the next frame, and DisableOverride hands control back to
 * the marble once the camera settles.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MarbleCamera : MonoBehaviour
{
    private float distance;
    public float regularDistance = 2.5f;
    public MarbleControl marble;
    /// <summary>
    /// In radians; free mode steers with them directly, but normal orbiting never updates them, so
    /// free mode resumes from the last stored angles.
    /// </summary>
    public float yaw;
    public float pitch = 0.45f;
    public float zoomDistance = 0.2f;
    public float zoomOffset = 0.35f;
    public float backDistance = 5.0f;
    /// <summary>
    /// Seconds left of the pulled-back view from MoveBack; zero or below means off.
    /// </summary>
    private float backTimer = -1.0f;
    public float loosenessSetting = 0.001f;
    private float cameraRadius1 = 0.11f;
    private float cameraRadius2 = 0.10f;
    /// <summary>
    /// Each frame the camera moves Time.deltaTime / looseness of the way to its goal: 0.001 at 60
    /// fps gives about 17, clamped to a snap, while 1 gives about 0.017.
    /// </summary>
    private float looseness = 0.001f;
    private float offset;
    private float speedMod = 1.0f;
    private float zoomT;

    public GameObject hud;

    public bool enableTimer = true;

    private bool overrideMode;
    private Vector3 overridePosition;
    private Quaternion overrideRotation;
    private Transform overrideTransform;

    private bool lookMode;
    private bool lookIsFreeze;

    public string currentRoomName = "(no room)";
    private bool freeMode;
    private Vector3 freePosition;

    public GameObject portalOverlay;
    public GameObject portalSwitchText;
    public Text portalText;
    public Text levelCompleteName;
    public Text levelCompleteInfo;

    public float totalTime = 0.0f;

    private int screenieFrameCounter;
    public Camera overlayCamera;

    void Start()
    {
        distance = regularDistance;
        offset = 0;
        marbleLookingRotation = Quaternion.Euler(Mathf.Rad2Deg * pitch, Mathf.Rad2Deg * yaw, 0);
    }

    /// <summary>
    /// Orbit orientation; its up axis lifts the pivot and its back axis sets the pull-back
    /// direction.
    /// </summary>
    private Quaternion marbleLookingRotation;

    private float shakeUpDown;
    // Update is called once per frame
    void Update()
    {
        // F2 sets 3 and hides the overlay; the next frame counts to 2 and captures, the next to 1
        // and shows the overlay again unless free mode is on.
        if (screenieFrameCounter > 0)
        {
            screenieFrameCounter--;
        }
        if (screenieFrameCounter == 2)
        {
            ScreenCapture.CaptureScreenshot(DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");
        }
        else if (screenieFrameCounter == 1 && !freeMode)
        {
            overlayCamera.enabled = true;
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            overlayCamera.enabled = !overlayCamera.enabled;
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            screenieFrameCounter = 3;
            overlayCamera.enabled = false;
        }

        if (enableTimer)
        {
            totalTime += Time.deltaTime;
        }

        if (backTimer > 0)
        {
            backTimer -= Time.deltaTime;
        }

        if (overrideMode)
        {
            if (overrideTransform != null)
            {
                overridePosition = overrideTransform.position;
                overrideRotation = overrideTransform.rotation;
            }
            // Lerp and Slerp clamp their factor to 1, so the speedMod of 1000 from
            // EnableOverrideUpdating puts the camera exactly on the tracked transform.
            transform.position = Vector3.Lerp(transform.position, overridePosition, 4f * Time.deltaTime * speedMod);
            transform.rotation = Quaternion.Slerp(transform.rotation, overrideRotation, 4f * Time.deltaTime * speedMod);
            
            if (overrideModeAnchor != null && isUsingOverrideModeAnchor)
            {
                marble.transform.position = overrideModeAnchor.position;
                marble.transform.rotation = overrideModeAnchor.rotation;
            }
            // Returning early skips orbit input, looseness relaxation and the F3 key while
            // overridden.
            return;
        }
        if (lookMode)
        {
            if (!lookIsFreeze)
            {
                // With gravity nearly off there is no world up, so the camera keeps its own up
                // axis.
                if (marble.gravityStrength < 0.001f)
                {
                    transform.rotation = Quaternion.LookRotation(marble.transform.position - transform.position, transform.up);
                }
                else
                {
                    transform.rotation = Quaternion.LookRotation(marble.transform.position - transform.position, -marble.gravityDirection);
                }
            }
            
            return;
        }
        if (freeMode)
        {
            float leftRight = InputSystem.GetControl("Yaw", false) * Time.deltaTime * InputSystem.cameraSpeed;
            float upDown = InputSystem.GetControl("Pitch", false) * Time.deltaTime * InputSystem.cameraSpeed;
            
            leftRight += Input.GetAxis("Mouse X") * 0.003f * InputSystem.mouseSensitivity;
            upDown += Input.GetAxis("Mouse Y") * 0.003f * InputSystem.mouseSensitivity;
            const float xs = 3.0f;
            yaw += leftRight * xs;
            pitch -= upDown * xs;
            pitch = Mathf.Clamp(pitch, -1.5f, 1.5f);
            Quaternion r = Quaternion.Euler(Mathf.Rad2Deg * pitch, Mathf.Rad2Deg * yaw, 0);
            freePosition += InputSystem.GetControl("Vertical", false) * 30f * Time.deltaTime * (r * Vector3.forward);
            freePosition += InputSystem.GetControl("Horizontal", false) * 30f * Time.deltaTime * (r * Vector3.right);
            transform.position = freePosition;
            transform.rotation = r;
            if (Input.GetKeyDown(KeyCode.F3))
            {
                // Return player control
                freeMode = false;
                marble.EnableControls();
                overlayCamera.enabled = true;
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                // Return player control AND seek marble
                marble.transform.position = transform.position;
                freeMode = false;
                marble.EnableControls();
                overlayCamera.enabled = true;
            }
            return;
        }

        // Eased zoom: the rate is (1 - zoomT) * 6 + 0.2 going in and zoomT * 6 + 0.2 coming out,
        // slowing near the end while the 0.2 floor lets it arrive; from 0 at dt 0.016 the first
        // step is about 0.099.
        if(ModuleLists.GetAltControl("shoot") > 0.5f || ModuleLists.GetAltControl("teleport") > 0.5f || (ModuleLists.GetAltControl("grapple") > 0.5f && !marble.GetComponent<GrapplePower>().IsGrappling()))
        {
            zoomT = Mathf.Min(1.0f, zoomT + Time.deltaTime * ((1.0f - zoomT) * 6.0f + 0.2f));
        }
        else
        {
            zoomT = Mathf.Max(0.0f, zoomT - Time.deltaTime * (zoomT * 6.0f + 0.2f));
        }

        // Shake keeps 1% of itself per second, so 0.5 falls to 0.005 after one second, and it is
        // zeroed below 0.001.
        shakeUpDown = Mathf.Pow(0.01f, Time.deltaTime) * shakeUpDown;
        if (shakeUpDown < 0.001f)
        {
            shakeUpDown = 0;
        }
        // With the defaults and zoomT 0.5, distance is 2.5 * 0.5 + 0.2 * 0.5 = 1.35 and offset
        // 0.275 + 0.175 = 0.45.
        distance = regularDistance * (1.0f - zoomT) + zoomDistance * zoomT;
        if (backTimer > 0)
        {
            distance = backDistance;
        }
        offset = 0.55f * (1.0f - zoomT) + zoomOffset * zoomT;

        Quaternion rotation = marbleLookingRotation;
        Vector3 marblePosition = marble.transform.position;
        Vector3 target = marblePosition + rotation * new Vector3(0, offset, 0);
        RaycastHit hit;
        // Casts ignore layers 2, 8, 11, 16 and 18.
        int mask = ~((1 << 2) + (1 << 8) + (1 << 11) + (1 << 16) + (1 << 18));
        Vector3 cur = Vector3.zero;
        Vector3 g = rotation * new Vector3(0, offset, 0);
        // First leg lifts the pivot by offset; a hit stops it at the contact point pushed out by
        // cameraRadius1, with cur kept relative to the marble.
        if (!Physics.SphereCast(marblePosition, cameraRadius1, g, out hit, offset, mask))
        {
            cur += g;
        }
        else
        {
            cur = hit.point + hit.normal * cameraRadius1 - marblePosition;
        }
        Vector3 gt = rotation * new Vector3(0, 0, -distance);
        // Second leg pulls back by distance from the pivot; a hit replaces cur with the contact
        // point pushed out by cameraRadius2, keeping the camera in front of walls.
        if (!Physics.SphereCast(marblePosition + cur, cameraRadius2, gt, out hit, distance, mask))
        {
            cur += gt;
        }
        else
        {
            cur = hit.point + hit.normal * cameraRadius2 - marblePosition;
        }
        // Shake adds vertical jitter within plus or minus half of shakeUpDown; the look target
        // keeps the full lift even when the first leg was blocked.
        Vector3 cameraWant = marblePosition + cur + (UnityEngine.Random.value - 0.5f) * shakeUpDown * Vector3.up;
        Quaternion qwant = Quaternion.LookRotation((target - cameraWant).normalized, rotation * Vector3.up);

        transform.position = Vector3.Lerp(transform.position, cameraWant, Time.deltaTime / looseness);
        transform.rotation = Quaternion.Slerp(transform.rotation, qwant, Time.deltaTime / looseness);

        // Relaxes at 5 per second: from 1 toward the 0.001 default it is within 0.1 after about
        // 0.46 s, which is when controls return after an override.
        looseness = Mathf.Lerp(looseness, loosenessSetting, 5 * Time.deltaTime);
        if (reenableMarbleOnEnd && Mathf.Abs(looseness - loosenessSetting) < 0.1f)
        {
            reenableMarbleOnEnd = false;
            marble.EnableControls();
            marble.tag = "Player";
        }

        // Input read here turns the orbit used on the next frame.
        float leftRight2 = InputSystem.GetControl("Yaw", false) * Time.deltaTime * InputSystem.cameraSpeed;
        float upDown2 = InputSystem.GetControl("Pitch", false) * Time.deltaTime * InputSystem.cameraSpeed;
        
        leftRight2 += Input.GetAxis("Mouse X") * 0.003f * InputSystem.mouseSensitivity;
        upDown2 += Input.GetAxis("Mouse Y") * 0.003f * InputSystem.mouseSensitivity;
        const float xm = 3.0f;

        // Zero gravity: turns about the orbit's own axes, so the camera can roll freely.
        if (marble.gravityStrength < 0.001f)
        {
            marbleLookingRotation = marbleLookingRotation * Quaternion.Euler(0, Mathf.Rad2Deg * leftRight2 * xm, 0);
            marbleLookingRotation = marbleLookingRotation * Quaternion.Euler(-Mathf.Rad2Deg * upDown2 * xm, 0, 0);
        }
        else
        {
            // Yaw is conjugated by FromToRotation from world up to the anti-gravity axis, so it
            // turns about that axis on walls or ceilings too.
            marbleLookingRotation = Quaternion.FromToRotation(Vector3.up, -marble.gravityDirection) * Quaternion.Euler(0, Mathf.Rad2Deg * leftRight2 * xm, 0) * Quaternion.FromToRotation(-marble.gravityDirection, Vector3.up) * marbleLookingRotation;
            Quaternion nextRotation = marbleLookingRotation * Quaternion.Euler(-Mathf.Rad2Deg * upDown2 * xm, 0, 0);
            // Pitch is kept while the orbit's up stays under 86° from anti-gravity; otherwise it
            // retries in 5% steps, up to 20, keeping the last one under the limit.
            if(Vector3.Angle(nextRotation * Vector3.up, -marble.gravityDirection) < 86)
            {
                marbleLookingRotation = nextRotation;
            }
            else
            {
                nextRotation = marbleLookingRotation;
                for(int i = 0; Vector3.Angle(nextRotation * Vector3.up, -marble.gravityDirection) < 86 && i < 20; ++i)
                {
                    marbleLookingRotation = nextRotation;
                    nextRotation = marbleLookingRotation * Quaternion.Euler(-Mathf.Rad2Deg * upDown2 * xm * 0.05f, 0, 0);
                    float angle = Vector3.Angle(nextRotation * Vector3.up, -marble.gravityDirection);
                }
            }
            
            // Removes roll left by the turns above, at up to 360° per second.
            Quaternion targetRotation = Quaternion.LookRotation(marbleLookingRotation * Vector3.forward, -marble.gravityDirection);
            marbleLookingRotation = Quaternion.RotateTowards(marbleLookingRotation, targetRotation, Time.deltaTime * 360.0f);
        }

        // F3 from normal mode starts free flight at the camera's current spot.
        if (Input.GetKeyDown(KeyCode.F3))
        {
            freePosition = transform.position;
            freeMode = true;
            marble.DisableControls();
            overlayCamera.enabled = false;
        }
    }

    /// <summary>
    /// Leaving an override makes the camera very loose so it glides back, and schedules controls to
    /// return once it settles; leaving look mode does neither.
    /// </summary>
    public void DisableOverride()
    {
        if (overrideMode)
        {
            looseness = 1;
            reenableMarbleOnEnd = true;
        }
        overrideMode = false;
        lookMode = false;

        isUsingOverrideModeAnchor = false;
    }

    /// <summary>
    /// Resets speedMod to 1 and drops any tracked transform, so SetSpeedMod must come after it, not
    /// before.
    /// </summary>
    public void EnableOverride(Vector3 position, Quaternion rotation)
    {
        overrideMode = true;
        lookMode = false;
        overridePosition = position;
        overrideRotation = rotation;
        overrideTransform = null;
        speedMod = 1.0f;
    }

    /// <summary>
    /// Tracks the transform every frame; speedMod 1000 makes the move an effective snap.
    /// </summary>
    public void EnableOverrideUpdating(Transform transform)
    {
        overrideMode = true;
        lookMode = false;
        overridePosition = transform.position;
        overrideRotation = transform.rotation;
        overrideTransform = transform;
        speedMod = 1000.0f;
    }

    public void EnableOverride(Transform transform)
    {
        EnableOverride(transform.position, transform.rotation);
    }

    /// <summary>
    /// Holds the camera at its current pose, since it passes its own position and rotation as the
    /// target.
    /// </summary>
    public void EnableOverride()
    {
        EnableOverride(this.transform);
    }

    public void SetSpeedMod(float sm)
    {
        speedMod = sm;
    }

    public void JumpCut()
    {
        transform.position = overridePosition;
        transform.rotation = overrideRotation;
    }

    /// <summary>
    /// Freeze keeps the camera still; otherwise it keeps aiming at the marble from where it stands.
    /// </summary>
    public void SetLookMode(bool freeze)
    {
        overrideMode = false;
        lookMode = true;
        lookIsFreeze = freeze;
    }
    
    private bool portalOverlayOn;

    public void SetPortalOverlay(bool enable)
    {
        portalOverlayOn = enable;
        UpdatePortalOverlayVisibility();
    }

    /// <summary>
    /// Also hidden while a menu is open; calling this again re-applies the stored request.
    /// </summary>
    public void UpdatePortalOverlayVisibility()
    {
        bool isInMenu = InputSystem.IsInMenu();
        portalOverlay.SetActive(portalOverlayOn && !isInMenu);
    }

    public void SetPortalSwitch(bool enable)
    {
        portalSwitchText.SetActive(enable);
    }

    public void SetPortalName(string name)
    {
        portalText.text = name;
    }

    /// <summary>
    /// Angles are radians, and the orbit is rebuilt from them with zero roll.
    /// </summary>
    public void SetYawAndPitch(float newYaw, float newPitch)
    {
        yaw = newYaw;
        pitch = newPitch;
        marbleLookingRotation = Quaternion.Euler(Mathf.Rad2Deg * pitch, Mathf.Rad2Deg * yaw, 0);
    }

    /// <summary>
    /// Lasts 0.1 s, so it must be called each frame to hold the pulled-back view.
    /// </summary>
    public void MoveBack()
    {
        backTimer = 0.1f;
    }

    public bool IsBack()
    {
        return backTimer > 0;
    }

    public void MakeABitLoose()
    {
        looseness = 0.1f;
    }

    public void MakeVeryLoose()
    {
        looseness = 1f;
    }

    public void ShakeUpDown(float amount)
    {
        shakeUpDown = amount;
    }

    private bool reenableMarbleOnEnd;

    /// <summary>
    /// During overrides, while isUsingOverrideModeAnchor is set, the marble is pinned to this
    /// transform each frame.
    /// </summary>
    public Transform overrideModeAnchor;
    public bool isUsingOverrideModeAnchor;
}
