/*
 * Grows the object's Z scale from 0 to 1 over one second, then holds it there.
 */
using UnityEngine;

public class ExpandingInZ : MonoBehaviour
{
    private float t;

    private void Update()
    {
        t += Time.deltaTime;
        t = Mathf.Clamp01(t);

        transform.localScale = new Vector3(1, 1, t);
    }
}
