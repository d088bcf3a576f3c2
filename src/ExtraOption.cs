/*
 * Sets up an optional menu entry. In a scene with a SubspaceSky and a saved previous scene, the
 * entry is relabeled to return to that scene. Otherwise the entry is taken out of the menu and
 * hidden. ExtraCallback, the entry's action, restores the time scale and loads the saved scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExtraOption : MonoBehaviour
{
    public Menu menu;

    public MenuOption extraOption;

    private string gotoScene = "";

    private void Start()
    {
        if (FindObjectOfType<SubspaceSky>() != null && SaveSystem.GetString(":SubspacePreviousScene") != null && SaveSystem.GetString(":SubspacePreviousScene") != "")
        {
            string sceneReference = SaveSystem.GetString(":SubspacePreviousScene");
            extraOption.GetComponent<Text>().text = "back to main level";
            extraOption.description = "Exit Subspace and return to the main level";
            gotoScene = sceneReference;
        }
        else
        {
            RemoveExtraOption();
        }
    }

    private void RemoveExtraOption()
    {
        List<MenuOption> options = new List<MenuOption>(menu.options);
        int index = options.IndexOf(extraOption);
        options.RemoveAt(index);
        menu.options = options.ToArray();
        // Each option after the removed one moves up one row, so the list has no gap.
        for (int i = index; i < options.Count; i++)
        {
            options[i].MoveUp();
        }
        extraOption.gameObject.SetActive(false);
    }

    public void ExtraCallback()
    {
        if (gotoScene != "")
        {
            // The time scale is reset first because it is zero while the pause overlay is open.
            Time.timeScale = 1f;
            SceneManager.LoadScene(gotoScene);
        }
    }
}
