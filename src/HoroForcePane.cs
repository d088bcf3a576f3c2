/*
 * Deactivate plays a sound and hides the force pane; the save records whether the pane is off, and
 * loading true hides it silently.
 */
using UnityEngine;

public class HoroForcePane : Saveable
{
    public Transform forcePane;

    public void Deactivate()
    {
        GetComponent<AudioSource>().Play();
        forcePane.gameObject.SetActive(false);
    }

    public override string Save()
    {
        return (!forcePane.gameObject.activeSelf).ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            forcePane.gameObject.SetActive(false);
        }
    }
}
