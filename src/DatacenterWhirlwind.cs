/*
 * Shows the whirlwind's parts, trigger and sound only while both turn puzzles are solved, checked
 * every frame.
 */
using UnityEngine;

public class DatacenterWhirlwind : MonoBehaviour
{
    public GameObject parts;
    public GameObject trig;

    public TurnThing southTT, northTT;

    void Update()
    {
        bool b = southTT.GetSolved() && northTT.GetSolved();
        parts.SetActive(b);
        trig.SetActive(b);

        GetComponent<AudioSource>().enabled = b;
    }
}
