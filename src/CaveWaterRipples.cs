/*
 * Drives ripples on a set of water materials. Ten slots hold a position in xyz and an age in w,
 * and ages grow each frame. Every 0.1 seconds the oldest slot is replaced by a fresh ripple in
 * front of the main camera.
 */
using UnityEngine;

public class CaveWaterRipples : MonoBehaviour
{
    public Renderer[] caveWaters;

    Vector4[] ripples;
    int rippleI;

	void Start ()
    {
        ripples = new Vector4[10];

        for(int i = 0; i < 10; i++)
        {
            // Initial slots sit along x from -30 to 60, ten apart, already aged 10.
            ripples[i] = new Vector4(-30f + 10f * i, 0f, 0f, 10f);
        }

        foreach(Renderer r in caveWaters)
        {
            r.material.SetVectorArray("_RipplePosition", ripples);
        }

        rippleI = 0;

        InvokeRepeating("NewRipple", 0.1f, 0.1f);
    }
	
	void Update ()
    {
	    for(int i = 0; i < 10; i++)
        {
            ripples[i].w += Time.deltaTime;
        }

        foreach(Renderer r in caveWaters)
        {
            r.material.SetVectorArray("_RipplePosition", ripples);
        }
	}

    void NewRipple()
    {
        Vector3 forward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
        Vector3 right = Vector3.Cross(forward, Vector3.up);

        // Picks a random point up to 50 units to either side of the camera and 0 to 100 ahead of
        // it on the horizontal plane. With ten slots, each slot is recycled once a second.
        Vector3 position = Camera.main.transform.position + Random.Range(-50f, 50f) * right + Random.Range(0f, 100f) * forward;

        ripples[rippleI].x = position.x;
        ripples[rippleI].y = position.y;
        ripples[rippleI].z = position.z;
        ripples[rippleI].w = 0f;

        rippleI++;

        if (rippleI >= 10)
        {
            rippleI -= 10;
        }

    }
}
