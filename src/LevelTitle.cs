/*
 * Runs a five-second title card through one static instance. ShowLevelTitle sets the text and the
 * optional logo and resets the clock t to zero. Update then advances t on unscaled time, animating
 * both elements and hiding them at 5 s. A t of -1 means idle. Start must run before any
 * ShowLevelTitle call, because Start sets the instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTitle : MonoBehaviour
{
    private float t = -1f;

    public Image levelLogo;

    public Text levelName;

    private static LevelTitle instance;

    private bool useLogo;

    private void Start()
    {
        levelLogo.enabled = false;
        levelName.enabled = false;
        instance = this;
    }

    private float Shwoop(float t)
    {
        // Ease-out cubic: 0 maps to 0, 0.5 maps to 0.875 and 1 maps to 1, so motion starts fast
        // and slows down.
        return 1f - Mathf.Pow(1f - t, 3f);
    }

    private void Update()
    {
        if (t >= -0.5)
        {
            t += Time.unscaledDeltaTime;
            if (t >= 5f)
            {
                levelLogo.enabled = false;
                levelName.enabled = false;
                t = -1f;
            }
            else
            {
                levelLogo.enabled = useLogo;
                levelName.enabled = true;
                float x = 1f;
                float y = 1f;
                float a = 1f;
                // The logo opens as a thin bar that widens over 0.15 s, then grows taller over the
                // next 0.15 s; from 4.7 s these steps run in reverse. The text fades in over the
                // first second and out over the last.
                if (t < 0.15f)
                {
                    x = 0.1f + 0.9f * Shwoop(t / 0.15f);
                    y = 0.1f;
                }
                else if (t < 0.3f)
                {
                    y = 0.1f + 0.9f * Shwoop((t - 0.15f) / 0.15f);
                }
                else if (4.7f <= t && t < 4.85f)
                {
                    y = 1f - 0.9f * Shwoop((t - 4.7f) / 0.15f);
                }
                else if (4.85f <= t)
                {
                    x = 1f - 0.9f * Shwoop((t - 4.85f) / 0.15f);
                    y = 0.1f;
                }
                if (t < 1f)
                {
                    a = t;
                }
                else if (t >= 4f)
                {
                    a = 5f - t;
                }
                levelLogo.rectTransform.localScale = new Vector3(x, y, 1f);
                levelName.color = new Color(1f, 1f, 1f, a);
            }
        }
    }

    public static void ShowLevelTitle(Sprite logo, string title)
    {
        if (logo != null)
        {
            instance.levelLogo.sprite = logo;
            instance.useLogo = true;
        }
        else
        {
            instance.useLogo = false;
        }

        instance.levelName.text = title;
        instance.t = 0f;
    }
}
