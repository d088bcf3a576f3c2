/*
 * Stores a per-scene ion count as a global save variable; the leading colon in the key makes
 * SaveSystem load it into its global variables.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class BossFlagSaving
{
    public static int GetBossIons(string sceneName)
    {
        string s = SaveSystem.GetString(":BossIons_" + sceneName);
        // A scene with no stored value reads as 0.
        if(s == null) s = "0";
        Debug.Log("BOSS IONS " + s);
        return int.Parse(s);
    }

    public static int GetBossIons()
    {
        return GetBossIons(SceneManager.GetActiveScene().name);
    }

    public static void SetBossIons(string sceneName, int ions)
    {
        SaveSystem.SetString(":BossIons_" + sceneName, ions.ToString());
        // Each set also writes the whole save file at once.
        SaveSystem.SaveGame();
    }

    public static void SetBossIons(int ions)
    {
        SetBossIons(SceneManager.GetActiveScene().name, ions);
    }
}
