/*
 * Finds every IonCell in the active scene, including inactive ones, and scales its X and Z by half
 * for every 64 units of world height, leaving Y at 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class AutoScaleIons : MonoBehaviour
{
    public List<GameObject> GetAllIonCells()
    {
        List<GameObject> rootObjects = new List<GameObject>();
        Scene scene = SceneManager.GetActiveScene();
        scene.GetRootGameObjects(rootObjects);

        List<GameObject> icobjects = new List<GameObject>();

        foreach (GameObject g in rootObjects)
        {
            foreach (IonCell ic in g.GetComponentsInChildren<IonCell>(true))
            {
                icobjects.Add(ic.gameObject);
            }
        }
        return icobjects;
    }

    public void AutoScale()
    {
        List<GameObject> cells = GetAllIonCells();

        foreach (GameObject g in cells)
        {
            float y = g.transform.position.y;

            // For example, y = 128 gives 0.5^2 = 0.25; a negative height gives a ratio above 1.
            float ratio = Mathf.Pow(0.5f, y / 64);

            g.transform.localScale = new Vector3(ratio, 1, ratio);
        }
    }
}
