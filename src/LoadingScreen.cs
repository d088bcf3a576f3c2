/*
 * Shows a wait message, then loads the scene that a caller stored in the static sceneToLoad before
 * switching to this scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public GameObject topObject;

    public static SceneReference sceneToLoad;

    private AsyncOperation sceneAO;

    private void Start()
    {
        GetComponent<Text>().text = "please wait";
        SceneManager.LoadScene(sceneToLoad);
    }

    private void Update()
    {
    }
}
