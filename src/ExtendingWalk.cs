/*
 * Slides four walkway segments out along local -Z at 30 units per second, each up to its own
 * limit, so they telescope out in turn; Activate and Deactivate set the direction, and the save
 * records whether the walk is extending.
 */
using UnityEngine;

public class ExtendingWalk : Saveable
{
    public Transform w1, w2, w3, w4;
    private float t;
    private int dir;

    private void Update()
    {
        // The cap 94.4/30 is the time the last segment needs to reach full length; Load's t = 4 is
        // above it, so the next frame clamps it down.
        t = Mathf.Clamp(t + Time.deltaTime * dir, 0, 94.4f / 30);
        float ht = t * 30;

        w1.localPosition = -Vector3.forward * (Mathf.Clamp(ht, 0, 23.6f) + 0.4f);
        w2.localPosition = -Vector3.forward * (Mathf.Clamp(ht, 0, 47.2f) + 0.8f);
        w3.localPosition = -Vector3.forward * (Mathf.Clamp(ht, 0, 70.8f) + 1.2f);
        w4.localPosition = -Vector3.forward * (Mathf.Clamp(ht, 0, 94.4f) + 1.6f);
    }

    public void Activate()
    {
        dir = 1;
        GetComponent<AudioSource>().Play();
    }

    public void Deactivate()
    {
        dir = -1;
    }

    public override string Save()
    {
        return (dir > 0).ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            dir = 1;
            t = 4;
        }
    }
}
