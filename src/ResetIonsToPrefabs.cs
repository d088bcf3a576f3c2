/*
 * Editor tool. ResetIons gathers every IonCell in the active scene and swaps each one for a fresh
 * instance of the first prefab in ionCellPrefabs with the same value, keeping position, rotation
 * and parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


[ExecuteInEditMode]

/**
 * Small tool class to reset all the ion cells in the level back to their
 * Prefab state.
 */
public class ResetIonsToPrefabs : MonoBehaviour
{
    public GameObject[] ionCellPrefabs;

    public List<GameObject> GetAllIonCells()
    {
        List<GameObject> rootObjects = new List<GameObject>();
        Scene scene = SceneManager.GetActiveScene();
        scene.GetRootGameObjects(rootObjects);

        List<GameObject> ionCells = new List<GameObject>();

        foreach (GameObject go in rootObjects)
        {
            // Passing true includes inactive children, so cells under disabled objects are found
            // too.
            IonCell[] cells = go.GetComponentsInChildren<IonCell>(true);
            foreach (IonCell cell in cells)
            {
                ionCells.Add(cell.gameObject);
            }
        }

        return ionCells;
    }

    public void ResetIons()
    {
        List<GameObject> ionCells = GetAllIonCells();

        foreach ( GameObject go in ionCells )
        {
            bool newLink = false;

            foreach( GameObject resetTo in ionCellPrefabs )
            {
                if( go.GetComponent<IonCell>().value == resetTo.GetComponent<IonCell>().value )
                {
                    Debug.Log(go.ToString() + " => " + resetTo.ToString());

                    // Only the transform carries over, since every other setting comes from the
                    // prefab, and the original is destroyed at once.
                    Instantiate(resetTo, go.transform.position, go.transform.rotation, go.transform.parent);
                    DestroyImmediate(go);
                    newLink = true;
                    break;
                }
            }

            // Cells with no matching value are left in place and reported.
            if( !newLink )
            {
                Debug.LogWarning( "Could not find a matching prefab for " + go.ToString() + "!" );
            }
        }
    }
}
