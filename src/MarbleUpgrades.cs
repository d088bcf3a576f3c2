/*
 * Holds the ball's upgrade flags and saves them as one decimal number: both arrays are joined and
 * packed into a bitfield, then unpacked and split again on load.
 */
using System.Linq;
using UnityEngine;

public class MarbleUpgrades : Saveable
{
    public bool[] selfUpgrades;
    public bool[] moduleUpgrades;

    public static MarbleUpgrades instance;

    private void Start()
    {
        instance = this;
    }

    public override string Save()
    {
        return BitfieldUtility.ToBitfield(selfUpgrades.Concat(moduleUpgrades).ToArray()).ToString();
    }

    public override void Load(string saveData)
    {
        // Array lengths must match those at save time, since they set the bit count and the split
        // point.
        var allUpgrades = BitfieldUtility.FromBitfield(long.Parse(saveData), selfUpgrades.Length + moduleUpgrades.Length);
        selfUpgrades = allUpgrades.Take(selfUpgrades.Length).ToArray();
        moduleUpgrades = allUpgrades.Skip(selfUpgrades.Length).ToArray();
    }
}
