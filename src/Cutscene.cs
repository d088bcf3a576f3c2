using UnityEngine;

//A short scene shown from this object's transform (followed as it moves): for its length the camera watches
//from here, the marble's controls and the pause are held, and its VoiceOver plays when it has one; then the
//camera goes back to the marble, which gets its controls back. Starting it again while it runs does nothing
public class Cutscene : MonoBehaviour
{
    public float length = 4f;

    private float t = -1f;
    private MarbleCamera marbleCamera;

    public void StartCutscene()
    {
        if (t >= 0f)
        {
            return;
        }

        t = 0f;
        marbleCamera = Camera.main.GetComponent<MarbleCamera>();
        marbleCamera.EnableOverrideUpdating(transform);
        marbleCamera.JumpCut();
        marbleCamera.marble.DisableControls();
        OverlayCamera.gamePauseEnabled = false;

        VoiceOver voiceOver = GetComponent<VoiceOver>();
        if (voiceOver != null)
        {
            voiceOver.StartAudioClip();
        }
    }

    private void Update()
    {
        if (t < 0f)
        {
            return;
        }

        t += Time.deltaTime;
        if (t >= length)
        {
            t = -1f;
            EndCutscene();
        }
    }

    protected virtual void EndCutscene()
    {
        marbleCamera.DisableOverride();
        OverlayCamera.gamePauseEnabled = true;
    }
}
