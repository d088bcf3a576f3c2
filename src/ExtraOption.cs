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
        List<MenuOption> list = new List<MenuOption>(menu.options);
        int num = list.IndexOf(extraOption);
        list.RemoveAt(num);
        menu.options = list.ToArray();
        for (int i = num; i < list.Count; i++)
        {
            list[i].MoveUp();
        }
        extraOption.gameObject.SetActive(value: false);
    }

    public void ExtraCallback()
    {
        if (gotoScene != "")
        {
            Time.timeScale = 1f;
            SceneManager.LoadScene(gotoScene);
        }
    }
}
