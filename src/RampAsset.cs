/*
 * Stores editor-made settings for a colour ramp: a gradient, a pixel count, a drawing direction
 * and an overwrite flag; it has no behaviour.
 */
using UnityEngine;

[CreateAssetMenu()] // This line enables creating instances of this class using the Unity editor
public class RampAsset : ScriptableObject
{
    public bool up; // How the ramp is draw on the surface, upwards or downwards
    public Gradient gradient = new Gradient(); // Colour data
    public int size = 16; // Number of pixels in Texture
    public bool overwriteExisting = true;
}
