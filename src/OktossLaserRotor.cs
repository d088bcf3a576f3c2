/*
 * Spins about local z at 45 degrees per second after a fixed -90 degree x turn.
 */
using UnityEngine;

public class OktossLaserRotor : MonoBehaviour
{
    private void Update()
    {
        transform.localRotation = Quaternion.Euler(-90, 0, Time.time * 45);
    }
}
