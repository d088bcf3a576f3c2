// The first level, "splitcomplex", as the game puts a level together: its managers first (the
// save system wakes before everything else), then what the level holds.
using UnityEngine;

public static class LevelScene
{
    public static void Build()
    {
        new GameObject("Save System").AddComponent<SaveSystem>();
    }

    public static string Describe()
    {
        return "save file " + (SaveSystem.SaveFileExists() ? "present" : "absent") + " in " + Application.persistentDataPath;
    }
}
