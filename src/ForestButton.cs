using UnityEngine;
using UnityEngine.Events;

//The button that wakes Cybur: the marble rolling onto it presses it once and calls its callback (BeginBattle)
public class ForestButton : MonoBehaviour
{
    public UnityEvent callback;
    private bool pressed;

    private void OnTriggerEnter(Collider other)
    {
        if (pressed || other.GetComponent<MarbleControl>() == null)
        {
            return;
        }
        pressed = true;
        callback.Invoke();
    }
}
