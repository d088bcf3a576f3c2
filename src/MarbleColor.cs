/*
 * Fades the marble's glow colour toward targetColor each frame and pushes it to the material
 * emission, the light, the outline and two colour systems. Light intensity and range also switch
 * on selfUpgrades[1].
 */
using UnityEngine;

public class MarbleColor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        currentColor = targetColor;
        material.SetFloat("_PulseEffect", 0);
    }

    public Material material;
    public Light light;
    public Outline outline;

    public Color targetColor = new Color(0,0.6f,1);
    public Color currentColor;
    public float colorSpeed = 2.0f;

    // Update is called once per frame
    void Update()
    {
        light.intensity = MarbleUpgrades.instance.selfUpgrades[1] ? 2 : 1;
        light.range = MarbleUpgrades.instance.selfUpgrades[1] ? 15 : 10;
        // Channels move in squared space, each by at most Time.deltaTime * colorSpeed, then take
        // the square root; at speed 2, red going from 0 to 1 at dt 0.1 becomes √0.2 ≈ 0.45, and a
        // full change takes 0.5 s.
        float r = Mathf.Pow(currentColor.r, 2), g = Mathf.Pow(currentColor.g, 2), b = Mathf.Pow(currentColor.b, 2);
        float r2 = Mathf.Pow(targetColor.r, 2), g2 = Mathf.Pow(targetColor.g, 2), b2 = Mathf.Pow(targetColor.b, 2);
        float md = Time.deltaTime * colorSpeed;
        float nr = r2;
        if(r2 > r + md) nr = r + md;
        else if(r2 < r - md) nr = r - md;
        float ng = g2;
        if(g2 > g + md) ng = g + md;
        else if(g2 < g - md) ng = g - md;
        float nb = b2;
        if(b2 > b + md) nb = b + md;
        else if(b2 < b - md) nb = b - md;
        currentColor = new Color(Mathf.Pow(nr, 0.5f), Mathf.Pow(ng, 0.5f), Mathf.Pow(nb, 0.5f));
        material.SetColor("_EmissionColor", currentColor);
        light.color = currentColor;
        outline.OutlineColor = currentColor;
        GSISystem.SetMarbleColor(currentColor);
        ControllerFXSystem.SetControllerColor(currentColor);
    }
}
