/*
 * Eases a door's local Z scale toward targetScale at 0.2 per second. When every activator reports
 * active while OverlayCamera.gamePauseEnabled is set, the target drops to 0.05, and on the first
 * such frame a cutscene, its voice-over and a sound start. The target is saved as text.
 */
using UnityEngine;

public class CentralDoor : Saveable
{
    private float targetScale = 1.0f;
    public TimeActivated[] activators;
    public Cutscene cutscene;
    
    private void Update()
    {
        float s = transform.localScale.z;
        s = Mathf.MoveTowards(s, targetScale, Time.deltaTime / 5.0f);
        transform.localScale = new Vector3(1.0f, 1.0f, s);

        // An empty activators array counts as all active.
        bool active = true;
        foreach (TimeActivated t in activators)
        {
            if (!t.IsActive())
            {
                active = false;
                break;
            }
        }
        if (active && OverlayCamera.gamePauseEnabled)
        {
            // A target above 0.5 means the door has not opened yet, so the cutscene and sound fire
            // only once.
            if (targetScale > 0.5f)
            {
                cutscene.StartCutscene();
                cutscene.GetComponent<VoiceOver>().StartAudioClip();
                GetComponent<AudioSource>().Play();
            }
            targetScale = 0.05f;
        }
    }

    public override string Save()
    {
        return targetScale.ToString();
    }

    public override void Load(string saveData)
    {
        targetScale = float.Parse(saveData);
        // Only an opened target (0.05) is applied at once; a closed target of 1.0 leaves the scale
        // for Update to ease.
        if (targetScale < 0.5f)
        {
            transform.localScale = new Vector3(1.0f, 1.0f, targetScale);
        }
    }
}
