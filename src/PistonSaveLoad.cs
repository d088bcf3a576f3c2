/*
 * Saves a piston's local Z as text; loading restores it and sets any PistonUnswitcher on the same
 * object to switched when Z is below that component's minZ.
 */
using UnityEngine;

public class PistonSaveLoad : Saveable
{
    public override void Load(string saveData)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, float.Parse(saveData));

        PistonUnswitcher p = GetComponent<PistonUnswitcher>();
        if (p != null)
        {
            p.SetSwitched(transform.localPosition.z < p.minZ);
        }
    }

    public override string Save()
    {
        return transform.localPosition.z.ToString();
    }
}
