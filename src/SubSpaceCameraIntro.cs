using UnityEngine;

//The camera's fly-in when a subspace scene starts: the camera watches from this transform (animated or not)
//for the cutscene's length, then flies back to the marble. title is the subspace's name
public class SubSpaceCameraIntro : Cutscene
{
    public string title;

    private void Start()
    {
        StartCutscene();
    }
}
