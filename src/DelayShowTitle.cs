/*
 * Shows the level title, with no logo, delayTime seconds after ShowTitle is called.
 */
using UnityEngine;

public class DelayShowTitle : MonoBehaviour
{
    public float delayTime;

    public string title;

    public void ShowTitle()
    {
        Invoke("RealShowTitle", delayTime);
    }

    private void RealShowTitle()
    {
        LevelTitle.ShowLevelTitle(null, title);
    }
}
