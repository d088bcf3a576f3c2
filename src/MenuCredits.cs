/*
 * Scrolls the credits upward on unscaled time, from y -17 and passing y 12 at 60 s, while hiding
 * the pause-menu marble. The credits appear after 0.1 s. Disabling the component restores the
 * marble, hides the credits and rewinds the clock.
 */
using UnityEngine;

public class MenuCredits : MonoBehaviour
{
    public PauseMenu pm;

    public Transform credits;

    private float t;

    private void Update()
    {
        pm.SetFakeMarbleOn(false);
        if (t > 0.1f)
        {
            credits.gameObject.SetActive(true);
        }
        float progress = t / 60f;
        credits.localPosition = new Vector3(0f, -17f + 29f * progress, 2f);
        t += Time.unscaledDeltaTime;
    }

    private void OnDisable()
    {
        ResetCredits();
    }

    public void ResetCredits()
    {
        pm.SetFakeMarbleOn(true);
        credits.gameObject.SetActive(false);
        t = 0f;
    }
}
