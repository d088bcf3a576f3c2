/*
 * Blinks the renderer on game time: visible for one second, hidden for the next.
 */
using UnityEngine;

public class OktossLaserTimer : MonoBehaviour
{
    void Update()
    {
        GetComponent<Renderer>().enabled = Time.time % 2f < 1f;
    }
}
