/*
 * Turns the platform from 0° to 45° about z within 0.05 s once Activate is called; nothing turns
 * it back.
 */
using UnityEngine;

public class QuickRotatingPlatform : MonoBehaviour
{
    private int dir = -1;
    private float t;
    void Update()
    {
        t += dir * Time.deltaTime * 20f;
        t = Mathf.Clamp01(t);

        transform.localRotation = Quaternion.Euler(-90f, 180f, 45f * t);
    }

    public void Activate()
    {
        dir = 1;
    }
}
