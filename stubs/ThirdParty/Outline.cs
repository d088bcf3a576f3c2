// Stand-in for the Quick Outline asset (not here): the outline component holds its colour;
// nothing is drawn.
using UnityEngine;

public class Outline : MonoBehaviour
{
    private Color outlineColor = Color.white;

    public Color OutlineColor { get { return outlineColor; } set { outlineColor = value; } }
}
