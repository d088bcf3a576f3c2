/*
 * A crank puzzle. Only positive yaw spin of turnyBit adds to upwardT (in radians, since
 * angularVelocity is in radians per second). Turning back subtracts nothing. A level derived from
 * upwardT raises a stack of telescoping segments, and level 5 plays the finish sound once and
 * marks the puzzle solved. The save stores solved, and loading a solved state sets upwardT to 100.
 */
using UnityEngine;

public class TurnThing : Saveable
{
    public Rigidbody turnyBit;

    public Transform[] telescopes;

    private float upwardT;

    private bool solved;

    public AudioClip wind;

    public AudioClip finish;

    void Update()
    {
        float angularVelocity = turnyBit.angularVelocity.y;

        float oldT = upwardT;

        if (angularVelocity > 0)
        {
            upwardT += angularVelocity * Time.deltaTime;
        }

        // Until solved, a wind sound plays each time upwardT crosses a whole number, about once
        // per radian turned.
        if(Mathf.FloorToInt(upwardT) != Mathf.FloorToInt(oldT) && !solved)
        {
            GetComponent<AudioSource>().PlayOneShot(wind);
        }


        float adjustedT = upwardT;
        // Level rises over the second half of each ten units and holds during the first half. For
        // example, upwardT 7 gives 0.4, 12 gives 1 and 17 gives 1.4; level passes 4.999 just after
        // 50.
        if(upwardT % 10f < 5)
        {
            adjustedT = 5 * Mathf.Ceil(adjustedT / 5f);
        }

        float level = (adjustedT - 5 - 5 * Mathf.Floor(adjustedT / 10)) / 5;

        if(level > 4.999f)
        {
            if (!solved)
            {
                GetComponent<AudioSource>().PlayOneShot(finish);
            }
            solved = true;
        }

        for(int i = 0; i < telescopes.Length; i++)
        {
            // Segment i rests at height a. Its first level unit moves it 2.3 and later units 2.5
            // each, and it stops after level i+1.
            float a = -2.3f - 2.5f * i;

            float smallLevel = Mathf.Min(level, i+1);

            float ha;

            if(smallLevel < 1)
            {
                ha = a + 2.3f * smallLevel;
            }
            else
            {
                ha = a - 0.2f + 2.5f * smallLevel;
            }

            telescopes[i].localPosition = ha * Vector3.up;

            // Alternate segments turn with or against the crank's yaw.
            if (i % 2 == 1)
            {
                telescopes[i].rotation = Quaternion.Euler(-90, 0, turnyBit.transform.rotation.eulerAngles.y);
            }
            else
            {
                telescopes[i].rotation = Quaternion.Euler(-90, 0, -turnyBit.transform.rotation.eulerAngles.y);
            }
        }
    }

    public bool GetSolved()
    {
        return solved;
    }

     public override string Save()
    {
        return solved.ToString();
    }


    public override void Load(string saveData)
    {
        if(bool.Parse(saveData))
        {
            solved = true;
            // upwardT 100 gives level 9, so every segment is fully extended and, with solved set,
            // no sounds play.
            upwardT = 100f;
        }
    }
}
