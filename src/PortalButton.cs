using UnityEngine;

// A laboratory button that can also be pressed from afar, as when the tiles move: the same glass, sound and callback
public class PortalButton : LaboratoryButton
{
    public void ActivateRemotely()
    {
        if (GetActivated())
        {
            return;
        }
        callback.Invoke();
        SetActivated(true);
        GetComponent<AudioSource>().Play();
    }
}
