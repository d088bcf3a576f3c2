/*
 * Crossfades between two copies of the same music track to follow the room reported by lrm, and
 * fades everything out while the boss fight is on. Each room's section sits 4 halfLoop lengths
 * after the previous one.
 */
using UnityEngine;

public class LabMusicAndAmbience : MonoBehaviour {
    public AudioSource music1;
    public AudioSource music2;
    public LabRoomManagement lrm;
    public LabBossDoor bossDoor;

    private AudioSource currentMusic;
    private AudioSource nextMusic;
    private float halfLoop = 498070.6f;
    private float shiftT;
    private int currentRoom;
    private int nextRoom;
    private float totalT;

    void Start() {
        currentMusic = music1;
        nextMusic = music2;
        currentRoom = 1;
        nextRoom = 1;
        shiftT = 0;
        totalT = 1;
    }

    void Update() {
        if (bossDoor != null && bossDoor.IsInBoss()) {
            totalT -= Time.deltaTime;
            if (totalT < 0) {
                totalT = 0;
            }
        } else {
            totalT += Time.deltaTime;
            if (totalT > 1) {
                totalT = 1;
            }
        }
        // Prevent desync
        float syncPointSamples = ((currentRoom - 1) * 4 + 3) * halfLoop;
        // Past (room-1)*4+3 halfLoops the playhead jumps back two, so room 1 loops between 1 and 3
        // and room 2 between 5 and 7; the other copy is realigned.
        if (currentMusic.timeSamples > syncPointSamples) {
            currentMusic.timeSamples -= Mathf.RoundToInt(halfLoop * 2);
            nextMusic.timeSamples = Mathf.RoundToInt(currentMusic.timeSamples + halfLoop * (4 * (nextRoom - currentRoom)));
        }

        int roomNumber = lrm.GetRoomNumber();
        if (currentRoom == nextRoom) {
            shiftT = 0;
            nextRoom = roomNumber;
            // Keeps the idle copy at the same point in the target room's section so the fade lands
            // in step.
            nextMusic.timeSamples = Mathf.RoundToInt(currentMusic.timeSamples + halfLoop * (4 * (nextRoom - currentRoom)));
        } else {
            shiftT += Time.deltaTime;
            if (shiftT >= 1) {
                currentRoom = nextRoom;
                currentMusic = nextMusic;
                if (currentMusic == music1) {
                    nextMusic = music2;
                } else {
                    nextMusic = music1;
                }
                shiftT = 0;
            }
        }
        // Square-root gains keep summed power constant across the one-second fade.
        currentMusic.volume = Mathf.Sqrt(1 - shiftT) * totalT;
        nextMusic.volume = Mathf.Sqrt(shiftT) * totalT;
    }
}
