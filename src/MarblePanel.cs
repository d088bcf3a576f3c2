/*
 * Animates one shell panel of the ball with three layered effects: a pause retraction, a short
 * jump recoil, and a gun opening that shrinks and tilts the panel. Callers only set targets or
 * directions, and Update advances all three effects every frame. While the jump recoil runs, it
 * overrides the position the pause effect set earlier in that frame.
 */
using UnityEngine;

public class MarblePanel : MonoBehaviour
{
    public int panelIndex; //0=front, 1=right, 2=back, 3=left

    //jump animation
    private float jumpT = 1f;
    /// <summary>
    /// Both the jump and pause effects use this direction, and each of their calls replaces it, so
    /// the latest call sets the push direction for both.
    /// </summary>
    private Vector3 jumpNormal;

    //gun animation
    private float gunPercentage;
    private float gunDirection;
    private bool usingGun = true;

    //pause animation
    private float pauseT;
    private float pauseTargetT;

    public void JumpAnimation(Vector3 normal)
    {
        jumpT = 0f;
        jumpNormal = normal;
    }

    public void PauseAnimation(bool isPaused, Vector3 normal)
    {
        pauseTargetT = isPaused ? 1f : 0f;
        jumpNormal = normal;
    }

    public void OpenGun(bool useGun = true)
    {
        gunDirection = 1f;

        usingGun = useGun;
    }

    public void CloseGun()
    {
        gunDirection = -1f;
    }

    public float GetGunPercentage()
    {
        // After OpenGun(false) this returns 0, so a gun reading the panel stays flat while the
        // panel itself still opens.
        if (!usingGun) return 0f;
        return gunPercentage;
    }

    private void Update()
    {
        //pause animation
        pauseT = Mathf.MoveTowards(pauseT, pauseTargetT, Time.deltaTime * 5f);
        // Pause eases in or out over 0.2 s, to an inward offset of 0.3 along -jumpNormal.
        transform.localPosition = -jumpNormal * pauseT * 0.3f;

        //jump animation
        if (jumpT < 1f)
        {
            jumpT += Time.deltaTime;
            float amount;
            // Recoil ramps to 0.3 at 0.04 s (7.5 × 0.04), then falls linearly to 0 at 0.5 s; e.g.
            // at 0.27 s it is 0.3/0.46 × 0.23 = 0.15.
            if (jumpT < 0.04f) amount = 7.5f * jumpT;
            else if (jumpT < 0.5f) amount = 0.3f / 0.46f * (0.5f - jumpT);
            else amount = 0f;
            transform.localPosition = -jumpNormal * amount;
        }
        
        //gun animation
        gunPercentage += gunDirection * Time.deltaTime;
        // Stopping at either end keeps the fraction within 0..1 once an open or close completes.
        if (gunPercentage >= 1f && gunDirection > 0f)
        {
            gunPercentage = 1f;
            gunDirection = 0f;
        }
        else if (gunPercentage <= 0f && gunDirection < 0f)
        {
            gunPercentage = 0f;
            gunDirection = 0f;
        }
        // Scale bottoms out at 0.9 when the fraction reaches 0.25; rotation holds at -90° until
        // 0.25, then tilts to -45° at 0.5.
        transform.localScale = Vector3.one * Mathf.Max(0.9f, 1f - gunPercentage * 0.4f);
        transform.localRotation = Quaternion.Euler(-90f + 45f * Mathf.Clamp01(gunPercentage * 4f - 1f), 0f, 0f);
    }
}
