/*
 * A flash that grows to scale 12 in 0.1 seconds while _Intensity drops from 10 to 1. It then fades
 * intensity from 1 to 0 over the next second and destroys itself after 1.1 seconds.
 */
using UnityEngine;

public class CrystalExplosion : MonoBehaviour
{

	float t;
    Material material;

	void Start ()
    {
        t = 0f;
        material = GetComponent<Renderer>().material;
    }
	
	void Update ()
    {
        t += Time.deltaTime;
        transform.localScale = Vector3.one * 12f * Mathf.Clamp01(t / 0.1f);

        if(t < 0.1f)
        {
            material.SetFloat("_Intensity", 10f - 9f * Mathf.Clamp01(t / 0.1f));
        }
        else
        {
            material.SetFloat("_Intensity", 1f - Mathf.Clamp01(t - 0.1f));
        }

        if(t > 1.1f)
        {
            Destroy(gameObject);
        }
    }
}
