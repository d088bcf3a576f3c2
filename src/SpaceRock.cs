/*
 * Spins the transform about axis by t degrees from startRotation, with t advancing by speed
 * degrees per second.
 */
using UnityEngine;

public class SpaceRock : MonoBehaviour
{
    public Vector3 axis;
    public Quaternion startRotation;
    public float speed;

    float t;
    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime * speed;
        transform.rotation = Quaternion.AngleAxis(t, axis) * startRotation;
    }
}
