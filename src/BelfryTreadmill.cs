/*
 * Moves forward along z at 2.5 units per second and jumps back 40 on reaching -18, so z cycles
 * through [-58, -18). Below -54 it sits 3 units higher, at 146.5.
 */
using UnityEngine;
public class BelfryTreadmill : MonoBehaviour
{
  private void Update()
  {
    float zval = transform.localPosition.z;
    zval += Time.deltaTime * 2.5f;

    if (zval >= -18)
    {
      zval -= 40;
    }

    float yval = 143.5f;
    if (zval < -18 - 36)
    {
      yval = 146.5f;
    }

    transform.localPosition = new Vector3(transform.localPosition.x,
        yval, zval);
  }
}
