/*
 * A marble knocks this switch from −114° to −66° about x within 0.2 s, which fires its event once;
 * the flipped state is saved.
 */
using UnityEngine;

public class RopeSwitch : Saveable
{
    public UnityEngine.Events.UnityEvent callback;

    private float t = -1f;
    private int dir = -1;

    void Update()
    {
        t += dir * Time.deltaTime * 10f;
        t = Mathf.Clamp(t, -1f, 1f);
        transform.localRotation = Quaternion.Euler(-90f + 24f * t, 0f, 0f);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            // Only the first marble hit plays the sound and invokes the event, because dir stays 1
            // afterwards.
            if (dir < 0)
            {
                GetComponent<AudioSource>().Play();
                callback.Invoke();
            }
            dir = 1;
        }
    }

    public override string Save()
    {
        return (dir > 0).ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            // Loading snaps the switch straight to flipped, with no sound and no event.
            dir = 1;
            t = 1f;
        }
    }
}
