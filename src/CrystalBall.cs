/*
 * Pops a sphere up to scale 3 over 0.5 seconds, holds it until 4.5 seconds, then shrinks it back
 * to zero by 5 seconds and destroys it.
 */
using UnityEngine;

public class CrystalBall : MonoBehaviour
{

    float t;

	void Update ()
    {
        t += Time.deltaTime;

        if(t < 0.5f)
        {
            transform.localScale = Vector3.one * 3f * (1f - 4f * Mathf.Pow(0.5f - t, 2f));
            return;
        }

        if(t < 4.5f)
        {
            transform.localScale = Vector3.one * 3f;
            return;
        }

        if(t < 5f)
        {
            transform.localScale = Vector3.one * 3f * (1f - 4f * Mathf.Pow(t - 4.5f, 2f));
            return;
        }

        Destroy(gameObject);
    }
}
