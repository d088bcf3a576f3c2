/*
 * Holds one float and an Update that does nothing each frame.
 */
using UnityEngine;

public class WallTurret : MonoBehaviour
{
    float extendT;

	void Update()
    {
    }
}
