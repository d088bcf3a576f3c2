using UnityEngine;
public class BelfryTreadmill : MonoBehaviour
{
  private void Update()
  {
    float xval = transform.localPosition.z;
    xval += Time.deltaTime * 2.5f;

    if (xval >= -18)
    {
      xval -= 40;
    }

    float yval = 143.5f;
    if (xval < -18 - 36)
    {
      yval = 146.5f;
    }

    transform.localPosition = new Vector3(transform.localPosition.x,
        yval, xval);
  }
}
