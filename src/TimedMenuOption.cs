/*
 * Each time the object is enabled, fires the MenuOption's callback once after timer unscaled
 * seconds; a timeLeft below zero means idle.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimedMenuOption : MonoBehaviour
{
    public float timer = 5f;

    private float timeLeft = -1f;

    private void OnEnable()
    {
        timeLeft = timer;
    }

    void Update()
    {
        if (timeLeft >= 0)
        {
            timeLeft -= Time.unscaledDeltaTime;
            if (timeLeft < 0)
            {
                GetComponent<MenuOption>().callback.Invoke();
            }
        }
    }
}
