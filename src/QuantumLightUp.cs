/*
 * Sets every renderer's emission from a Bloch vector. The vector's angle around z picks the hue,
 * its z sets the lightness, and its distance from the axis relative to the sphere surface sets the
 * saturation.
 */
using UnityEngine;

public class QuantumLightUp : MonoBehaviour {

    public Renderer[] renderers;

    public void SetBloch(Vector3 bloch)
	{
        float xy = new Vector2(bloch.x, bloch.y).magnitude;
        // d is the sphere's radius at this height, so xy/d is 1 on the surface and 0 on the axis.
        // For example, z=0 and xy=0.5 give 0.5.
        float d = Mathf.Sqrt(1 - bloch.z * bloch.z);
        float theta = Mathf.Atan2(bloch.y, bloch.x);
        float h = 0.0667f;
        float hue = h + theta / (2 * Mathf.PI);
        if (hue < 0)
        {
            hue += 1;
        }
        if (hue >= 1)
        {
            hue -= 1;
        }
        float lerpValue = 0;
        if (d > 0)
        {
            lerpValue = xy / d;
        }
        // Standard HSL-to-HSV conversion: z=1 gives lightness 0 (black) and z=-1 gives lightness
        // 1.
        float lightness = 0.5f - 0.5f * bloch.z;
        float val = lightness + lerpValue * Mathf.Min(lightness, 1 - lightness);
        float sat = 0;
        if (val > 0)
        {
            sat = 2 * (1 - lightness / val);
        }
        // The colour is halved before it is used as emission.
        Color col = Color.HSVToRGB(hue, sat, val) / 2;
        foreach (var r in renderers)
        {
            r.material.SetColor("_EmissionColor", col);
        }
    }
}
