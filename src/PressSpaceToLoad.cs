/*
 * On space, stores sceneToLoad for LoadingScreen, then switches to the scene named LoadingScene,
 * which loads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PressSpaceToLoad : MonoBehaviour
{
    public SceneReference sceneToLoad;

    private void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            LoadingScreen.sceneToLoad = sceneToLoad;
            SceneManager.LoadScene("LoadingScene");
        }
    }
}
