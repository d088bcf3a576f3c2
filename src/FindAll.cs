using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

//For the editor tools: every component of a type in the open scene, inactive objects included
public static class FindAll
{
    public static T[] GetAllInScene<T>() where T : Component
    {
        List<GameObject> roots = new List<GameObject>();
        SceneManager.GetActiveScene().GetRootGameObjects(roots);
        List<T> found = new List<T>();
        foreach (GameObject root in roots)
        {
            found.AddRange(root.GetComponentsInChildren<T>(true));
        }
        return found.ToArray();
    }
}
