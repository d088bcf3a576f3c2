/*
 * Holds public tuning values for track speed, track offset and side-track count.
 */
using UnityEngine;

public class BossMinecartTrack : MonoBehaviour
{
    public float constantSpeed = 20f;
    public float trackOffset = 3f;
    public int numSideTracks = 2;
}
