/*
 * Holds one preset of graphics options as an asset. GraphicsSettingsSystem applies the presets,
 * stores them as JSON and backs them up. Equals compares every option except settingsName, so two
 * presets with different names but identical values are equal. GetHashCode combines the same
 * fields, each multiplied by a different prime, which keeps it consistent with Equals.
 */
using UnityEngine;
using UnityEngine.Rendering;

using Object = UnityEngine.Object;

[CreateAssetMenu]
[System.Serializable]
public class ShaderSettings : ScriptableObject
{
    public string settingsName;

    public UnityEngine.RenderingPath renderingPath;

    public ShadowQuality shadows;
    public ShadowResolution shadowResolution;
    public int shadowCascades;

    public bool antiAliasing;

    /// <summary>
    /// GraphicsSettingsSystem maps None to screen-space reflections being off. Low and High map to
    /// the matching reflection resolution.
    /// </summary>
    public enum ReflectionQuality : int { None, Low, High };
    public ReflectionQuality reflections;
    public bool depthOfField;
    /// <summary>
    /// This is a fraction of a full 360° shutter, so 0.5 gives a 180° angle. Values of 0.01 or
    /// below turn motion blur off.
    /// </summary>
    public float motionBlur;
    public float bloom;
    public bool chromaticAberration;
    public bool grain;
    public bool vignette;

    /// <summary>
    /// The type check rejects subclasses, so only exactly ShaderSettings instances can compare
    /// equal. The == operator on Unity objects does not call this override.
    /// </summary>
    public override bool Equals(object other)
    {
        if (other == null || GetType() != other.GetType())
            return false;

        ShaderSettings c = (ShaderSettings)other;
        if (renderingPath != c.renderingPath) return false;
        if (shadows != c.shadows) return false;
        if (shadowResolution != c.shadowResolution) return false;
        if (shadowCascades != c.shadowCascades) return false;
        if (antiAliasing != c.antiAliasing) return false;
        if (reflections != c.reflections) return false;
        if (depthOfField != c.depthOfField) return false;
        // Floats are compared exactly, so motion blur values of 0.5 and 0.5000001 make two presets
        // unequal.
        if (motionBlur != c.motionBlur) return false;
        if (bloom != c.bloom) return false;
        if (chromaticAberration != c.chromaticAberration) return false;
        if (grain != c.grain) return false;
        if (vignette != c.vignette) return false;

        return true;
    }

    public override int GetHashCode()
    {
        return renderingPath.GetHashCode() * 7 +
            shadows.GetHashCode() * 11 +
            shadowResolution.GetHashCode() * 13 +
            shadowCascades.GetHashCode() * 17 +
            antiAliasing.GetHashCode() * 19 +
            reflections.GetHashCode() * 23 +
            depthOfField.GetHashCode() * 29 +
            motionBlur.GetHashCode() * 31 +
            bloom.GetHashCode() * 37 +
            chromaticAberration.GetHashCode() * 41 +
            grain.GetHashCode() * 43 +
            vignette.GetHashCode() * 47;
    }
}
