/*
 * Opens a door by tilting it to 5 degrees about local x. This happens once every TimeActivated is
 * active and OverlayCamera.gamePauseEnabled holds; a cutscene and a sound play the first time, and
 * the target angle is saved.
 */
using UnityEngine;

public class SunDoor : Saveable
{
    float targetXRot = 0;
    public TimeActivated[] activators;

    public Cutscene cutscene;

    // Update is called once per frame
    void Update()
    {
        float xRot = transform.localRotation.eulerAngles.x;
        // Turns toward the target at one degree per second.
        xRot = Mathf.MoveTowards(xRot, targetXRot, Time.deltaTime);
        transform.localRotation = Quaternion.Euler(xRot, 0, 0);

        bool isActive = true;
        // An empty activators array counts as all active.
        foreach(TimeActivated t in activators)
        {
            if(!t.IsActive())
            {
                isActive = false;
                break;
            }
        }
        if(isActive && OverlayCamera.gamePauseEnabled)
        {
            // The target is still 0 only before the first opening, so the cutscene plays just
            // once.
            if (targetXRot < 2.5f)
            {
                cutscene.StartCutscene();
                cutscene.GetComponent<VoiceOver>().StartAudioClip();
                GetComponent<AudioSource>().Play();
            }
            targetXRot = 5;
        }
    }

    public override string Save()
    {
        return targetXRot.ToString();
    }

    public override void Load(string saveData)
    {
        targetXRot = float.Parse(saveData);
        if(targetXRot > 2.5f)
        {
            transform.localRotation = Quaternion.Euler(targetXRot, 0, 0);
        }
    }
}
