using UnityEngine;

//Used by other scripts to negotiate music stuff
public abstract class MusicInterface : MonoBehaviour
{
    public abstract void GlobalFadeIn();
    public abstract void GlobalFadeOut();
}
