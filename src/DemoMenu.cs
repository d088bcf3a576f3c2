/*
 * Menu button handlers that load the level stored at a given index of the levels array, or quit
 * the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoMenu : MonoBehaviour
{
    public SceneReference[] levels;

    public void PlayButton(int i)
    {
        SceneManager.LoadScene(levels[i]);
    }

    public void QuitButton()
    {
        QuitTheGame.QuitGameStatic();
    }
}
