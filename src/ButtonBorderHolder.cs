/*
 * Shows or hides one border renderer and tints its material through the "_Color" property, using
 * white when no color is given.
 */
using UnityEngine;

public class ButtonBorderHolder : MonoBehaviour 
{
    public Renderer border;

    public void SetBorder(bool on, Color color)
    {
        border.enabled = on;
        border.material.SetColor("_Color", color);
    }

    public void SetBorder(bool on)
    {
        SetBorder(on, Color.white);
    }
}
