/*
 * Fires the event assigned in the inspector when the object is clicked and the mouse is released
 * over it.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuButton : MonoBehaviour 
{
    public UnityEvent callback;

    void OnMouseUpAsButton()
    {
        callback.Invoke();
    }
}
