/*
 * Fires its event once, when all three levers are within 0.1 of local x = 0, and saves whether
 * that happened.
 */
using UnityEngine;
using UnityEngine.Events;

public class ThreeLeversPuzzle : Saveable
{
    public Transform lever1, lever2, lever3;
    public UnityEvent callback;

    private bool activated = false;

    void Update ()
    {
        if(!activated && 
        System.Math.Abs(lever1.transform.localPosition.x) < 0.1 && 
        System.Math.Abs(lever2.transform.localPosition.x) < 0.1 && 
        System.Math.Abs(lever3.transform.localPosition.x) < 0.1)
        {
            activated = true;
            callback.Invoke();
        }
    }

    public override void Load(string saveData)
    {
        // Loading a solved state only blocks a repeat; the event is not fired again.
        if(bool.Parse(saveData))
            activated = true;
    }

    public override string Save()
    {
        return activated.ToString();
    }
}
