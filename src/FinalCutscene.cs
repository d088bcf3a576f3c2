using UnityEngine;
using UnityEngine.SceneManagement;

//The last cutscene, after the Factory falls: the camera stays on it to the end and the marble is not given back;
//the game goes on to the scene after it (the title screen)
public class FinalCutscene : Cutscene
{
    public SceneReference sceneAfter;

    protected override void EndCutscene()
    {
        SceneManager.LoadScene(sceneAfter);
    }
}
