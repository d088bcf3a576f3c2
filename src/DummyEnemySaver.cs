/*
 * Creates an empty object whose saver writes "True" under the given identifier whenever the active
 * scene is saved; it ignores loaded data.
 */
using UnityEngine;

public class DummyEnemySaver : Saveable
{
    public static void Create(string identifier)
    {
        GameObject newDummy = new GameObject("Dummy Enemy Saver");
        DummyEnemySaver des = newDummy.AddComponent<DummyEnemySaver>();
        des.identifier = identifier;
    }

    public override void Load(string saveData)
    {
    }

    public override string Save()
    {
        return true.ToString();
    }
}
