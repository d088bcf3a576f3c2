/*
 * Moves a wall between local heights -4 (t = 0) and -8 (t = 1), with t changing by five per second
 * toward the end chosen by dir. Toggle flips dir and plays a sound, and a saved dir snaps t to its
 * end on load.
 */
using UnityEngine;

public class LabRisingWall : Saveable
{
    public Transform wall;
    public bool startsDown;

    private float t;
    private int dir = -1;

    private bool loaded;

    private void Start()
    {
        // The loaded flag keeps startsDown from overriding state restored by a Load that ran
        // before Start.
        if (startsDown && !loaded)
        {
            t = 1f;
            dir = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime * dir * 5;
        t = Mathf.Clamp01(t);

        wall.localPosition = Vector3.up * (-4 - 4 * t);
    }

    public void Toggle()
    {
        dir = -dir;
        GetComponent<AudioSource>().Play();
    }

    public override string Save()
    {
        return dir.ToString();
    }
    public override void Load(string saveData)
    {
        loaded = true;

       dir = int.Parse(saveData);
       if (dir > 0)
       {
            t = 1f;
       }
    }
}
