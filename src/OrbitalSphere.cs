/*
 * Hides this renderer unless the saved ":HasCore_" entry for levelName parses as true.
 */
using UnityEngine;

public class OrbitalSphere : MonoBehaviour
{
    public string levelName;
    void Start()
    {
        string hasCore = SaveSystem.GetString(":HasCore_" + levelName);
        if (hasCore == null || !bool.Parse(hasCore))
        {
            GetComponent<Renderer>().enabled = false;
        }
    }
}
