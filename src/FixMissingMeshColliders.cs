/*
 * Finds every MeshCollider in the active scene's root hierarchies whose sharedMesh is unset, and
 * copies in the mesh from a MeshFilter on the same GameObject. FixColliders gets its list from
 * GetAllMissingMeshColliders. It then logs one of three outcomes for each collider: fixed, filter
 * mesh also empty, or no filter at all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class FixMissingMeshColliders : MonoBehaviour
{
    public List<MeshCollider> GetAllMissingMeshColliders()
    {
        List<GameObject> rootObjects = new List<GameObject>(); 
        var scene = SceneManager.GetActiveScene();
        scene.GetRootGameObjects(rootObjects);

        List<MeshCollider> result = new List<MeshCollider>();
        foreach (var rootGameObject in rootObjects)
        {
            // The true argument includes inactive children, so disabled objects are found and
            // repaired too.
            var childrenMeshColliders = rootGameObject.GetComponentsInChildren<MeshCollider>(true);
            foreach (var meshCollider in childrenMeshColliders)
            {
                if(meshCollider.sharedMesh == null)
                {
                    result.Add(meshCollider);
                }
            }
        }

        return result;
    }

    public void FixColliders()
    {
        var allMissing = GetAllMissingMeshColliders();
        foreach (var missing in allMissing)
        {
            var meshToUse = missing.GetComponent<MeshFilter>();
            if(meshToUse != null)
            {
                // This is assigned even when the filter's mesh is null; in that case the collider
                // stays empty and only a warning is logged.
                missing.sharedMesh = meshToUse.sharedMesh;
                if (meshToUse.sharedMesh == null)
                {
                    Debug.LogWarning("Mesh filter is also null for " + missing.ToString());
                }
                else
                {
                    Debug.Log("Fixed mesh collider for " + missing.ToString());
                }
            }
            else
            {
                Debug.LogWarning("No mesh filter for " + missing.ToString());
            }
        }
    }
}
