/*
 * Registers with BellFadeManager and copies its ripple arrays into this material. The collider is
 * on only for three seconds after a ripple reaches the platform, while _FadeT climbs from 0 past
 * 1.
 */
using UnityEngine;

public class BellFadePlatform : MonoBehaviour
{

    new Renderer renderer;

    float fadeI;

    void Start()
    {
        BellFadeManager.RegisterPlatform(this);
        renderer = GetComponent<Renderer>();
        // Starting far past 3 keeps the collider off until the first StartFade.
        fadeI = 100f;
    }

    public void SetRipples(Vector4[] position, float[] distance)
    {
        renderer.material.SetVectorArray("_RipplePosition", position);
        renderer.material.SetFloatArray("_RippleDistance", distance);
    }

    public void StartFade()
    {
        fadeI = 0f;
    }

    void Update()
    {
        fadeI += Time.deltaTime;
        GetComponent<Collider>().enabled = fadeI < 3f;
        float t = fadeI / 3f;
        renderer.material.SetFloat("_FadeT", t);
    }
}
