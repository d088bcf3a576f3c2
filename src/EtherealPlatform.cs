/*
 * Makes a platform solid or passable according to a mask render texture. Once the marble has
 * touched the platform, each physics step samples the mask under the marble. The collider is
 * enabled only where that pixel is bright enough.
 */
using UnityEngine;

public class EtherealPlatform : MonoBehaviour
{

    Collider collider;
    MarbleControl marble;

    public RenderTexture maskTexture;
    private Texture2D maskPixel;

    void Start()
    {
        collider = GetComponent<Collider>();
        marble = null;
        maskPixel = new Texture2D(1, 1);
    }

    void FixedUpdate()
    {
        if(marble != null)
        {
            Vector3 pos = transform.InverseTransformPoint(marble.transform.position);
            // Treats the platform as a unit quad centred on its local origin, with v flipped.
            // Local (0.25, 0.25) maps to uv (0.75, 0.25).
            Vector2 uv = new Vector2(pos.x + 0.5f, -pos.y + 0.5f);

            int x = (int)(uv.x * maskTexture.width);
            int y = (int)(uv.y * maskTexture.height);
            if (x < 0)
            {
                x = 0;
            }
            if (x >= maskTexture.width)
            {
                x = maskTexture.width - 1;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y >= maskTexture.height)
            {
                y = maskTexture.height - 1;
            }

            // ReadPixels reads from the active render texture, so the mask is made active for one
            // pixel and the previous target is restored.
            RenderTexture preRT = RenderTexture.active;
            RenderTexture.active = maskTexture;
            maskPixel.ReadPixels(new Rect(x, y, 1, 1), 0, 0);
            RenderTexture.active = preRT;

            float value = maskPixel.GetPixel(0, 0).grayscale;

            collider.enabled = value > 0.2f;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.GetComponent<MarbleControl>() != null)
        {
            marble = collision.collider.GetComponent<MarbleControl>();
        }
    }
}
