/*
 * Attaches UpdateMyShader to each scene Renderer whose shared material uses a shader in this
 * object's UpdateHyperShader list, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AddShaderUpdate : MonoBehaviour
{
    public void MakeShaderComponents()
    {
        Renderer[] allRenderers = FindAll.GetAllInScene<Renderer>();

        foreach (Renderer rend in allRenderers)
        {
            // Skipping renderers that already have the component means repeated calls add no
            // duplicates.
            if (rend.sharedMaterial != null && GetComponent<UpdateHyperShader>().shaders.Contains(rend.sharedMaterial.shader) && rend.GetComponent<UpdateMyShader>() == null)
            {
                Debug.Log("Creating shader script for " + rend.gameObject);
                rend.gameObject.AddComponent<UpdateMyShader>();
            }
        }
    }
}
