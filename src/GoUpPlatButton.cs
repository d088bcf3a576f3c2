/*
 * Any collision plays the sound and fires the event; with firstTime set, only the first collision
 * does.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoUpPlatButton : MonoBehaviour
{
    public UnityEvent callback;
    public bool firstTime = false;

    private bool activated = false;

    void OnCollisionEnter(Collision collision)
    {
        if(firstTime && activated)
            return;

        activated = true;

        GetComponent<AudioSource>().Play();

        callback.Invoke();
    }
}
