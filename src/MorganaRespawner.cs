/*
 * Rebuilds the boss when the player respawns. Start records the boss's pose and music and
 * registers with the marble. On each OnRespawn, a boss that still exists is replaced by a fresh
 * prefab instance that carries over the scene references and the save identifier, and boss music
 * (clip 2) switches back to clip 0.
 */
using UnityEngine;

public class MorganaRespawner : MonoBehaviour, HasOnRespawn
{
    public GameObject morgana;

    public GameObject morganaPrefab;

    public MarbleControl marble;

    private Vector3 pos;
    private Quaternion rot;

    private SimpleCuttingLoopPoints music;

    private bool firstDeath;

    void Start()
    {
        pos = morgana.transform.position;
        rot = morgana.transform.rotation;
        music = morgana.GetComponent<Morgana>().music;
        firstDeath = true;
        marble.RegisterRespawn(this);
    }

    public void OnRespawn()
    {
        // Unity's null check is true after Morgana destroys itself. From then on no boss is
        // spawned, and the music switches to clip 0 on the first such respawn only.
        if (morgana == null)
        {
            if(firstDeath)
                music.ChangeClip(0);
            firstDeath = false;
            // don't spawn morgana anymore because she's dead.
            return;
        }

        // The new boss is parented to this object and placed at the pose recorded in Start.
        GameObject go = Instantiate(morganaPrefab, pos, rot, transform);
        go.GetComponent<Morgana>().music = music;
        go.GetComponent<Morgana>().intro = morgana.GetComponent<Morgana>().intro;
        go.GetComponent<Morgana>().death = morgana.GetComponent<Morgana>().death;
        go.GetComponent<Morgana>().identifier = morgana.GetComponent<Morgana>().identifier; // transfering it
        if (music.GetClipNumber() == 2)
            music.ChangeClip(0);
        
        Destroy(morgana);
        morgana = go;
        
    }
}
