/*
 * On Awake, adds boss ions to the CellCounter; in splitcomplex, it then overwrites the count with
 * the total after spending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetInitialIonCounter : MonoBehaviour
{

    void Awake()
    {
        CellCounter counter = FindObjectOfType<CellCounter>();
        if (counter != null)
        {
            counter.AddCells(BossFlagSaving.GetBossIons());

            if (SceneManager.GetActiveScene().name == "splitcomplex")
            {
                counter.SetCells(IonInventory.GetTotalScore());
            }
        }
    }
}
