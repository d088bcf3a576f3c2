/*
 * While the main camera's collider is inside this trigger, the camera's volumetric effect renderer
 * is shown and fed this volume's transform and shading values. Leaving hides it again. The camera
 * object must carry a CameraHeat component.
 */
using UnityEngine;

public class CameraVolumetricTrigger : MonoBehaviour
{

    /// <summary>
    /// Passes the world-to-local matrix of this volume, then copies textures, offsets, scales and
    /// float parameters one by one from this object's material instance.
    /// </summary>
    void UpdateMaterial(Material material)
    {
        Material source = GetComponent<Renderer>().material;
        material.SetMatrix("_InsideVolumeMatrix", transform.worldToLocalMatrix);
        material.SetTexture("_MainTex", source.GetTexture("_MainTex"));
        material.SetTexture("_MainTex2", source.GetTexture("_MainTex2"));
        material.SetTextureOffset("_MainTex", source.GetTextureOffset("_MainTex"));        
        material.SetTextureOffset("_MainTex2", source.GetTextureOffset("_MainTex2"));
        material.SetTextureScale("_MainTex", source.GetTextureScale("_MainTex"));
        material.SetTextureScale("_MainTex2", source.GetTextureScale("_MainTex2"));
        material.SetFloat("_SkewX", source.GetFloat("_SkewX"));
        material.SetFloat("_SkewY", source.GetFloat("_SkewY"));
        material.SetFloat("_PortionY", source.GetFloat("_PortionY"));
        material.SetFloat("_Intensity", source.GetFloat("_Intensity"));
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            Renderer r = other.GetComponent<CameraHeat>().volumetricEffect.GetComponent<Renderer>();
            Material m = r.material;
            r.enabled = true;
            UpdateMaterial(m);
        }
    }
    /// <summary>
    /// Recopies every physics step, so movement of the volume or changes to its material keep
    /// reaching the effect.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            Material m = other.GetComponent<CameraHeat>().volumetricEffect.GetComponent<Renderer>().material;
            UpdateMaterial(m);
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "MainCamera")
        {
            other.GetComponent<CameraHeat>().volumetricEffect.GetComponent<Renderer>().enabled = false;
        }
    }
}
