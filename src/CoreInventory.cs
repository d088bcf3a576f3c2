/*
 * Counts the entries of coreLevels whose save key holds a true value. A missing key reads as
 * false, a stored string that bool.Parse cannot read throws, and a level listed twice counts
 * twice.
 */
using UnityEngine;

//The marble's planck cores, one per level, kept as ":HasCore_<level>" in the save
public class CoreInventory : MonoBehaviour
{
    public string[] coreLevels = { "dynamo", "garden", "belfry", "mountain", "datacenter", "cavern", "square", "orrery", "laboratory", "horosphere", "clocktower", "factory" };

    public static bool GetLevelCore(string level)
    {
        string hasCore = SaveSystem.GetString(":HasCore_" + level);
        return hasCore != null && bool.Parse(hasCore);
    }

    public int GetCoreCount()
    {
        int count = 0;
        foreach (string level in coreLevels)
        {
            if (GetLevelCore(level))
            {
                count++;
            }
        }
        return count;
    }
}
