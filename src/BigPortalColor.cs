/*
 * Tints a portal from one color. Start sets the main renderers' emission at half strength, the
 * portal renderers' portal color and the light's color. UpdateCircles lights some sphere
 * renderers, and the doneSpheres flag stops a later Start from turning them black again.
 */
using UnityEngine;

public class BigPortalColor : MonoBehaviour
{
    public Color color;
    public Renderer[] mainRenderers;
    public Renderer[] sphereRenderers;
    public Renderer[] portalRenderers;
    public Light light;

    bool doneSpheres = false;
    void Start()
    {
        foreach (var renderer in mainRenderers)
        {
            renderer.material.SetColor("_EmissionColor", color * 0.5f);
        }
        if(!doneSpheres)
        {
            foreach (var renderer in sphereRenderers)
            {
                renderer.material.SetColor("_EmissionColor", Color.black);
            }
        }
        foreach (var renderer in portalRenderers)
        {
            renderer.material.SetColor("_PortalColor", color);
        }
        light.color = color;
    }

    public void UpdateCircles(int numCircles)
    {
        int idx = 0;
        foreach (var renderer in sphereRenderers)
        {
            // With numCircles 2 and four spheres, indexes 0 and 1 get the full color and indexes 2
            // and 3 get color times zero, which is black.
            renderer.material.SetColor("_EmissionColor", color * (idx < numCircles ? 1 : 0));
            idx++;
        }
        doneSpheres = true;
    }
}
