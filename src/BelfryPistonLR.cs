/*
 * Moves right 4 units over 2 seconds and back over the next 2, looping every 4 seconds. startT
 * sets the starting phase.
 */
using UnityEngine;
public class BelfryPistonLR : MonoBehaviour
{
  public float startT;
  private float t;

  private void Start()
  {
    t = startT;
  }
  private void Update()
  {
    t += Time.deltaTime;
    if (t > 4)
    {
      t -= 4;
    }
    float xval = 0;
    if (t < 2)
    {
      xval = 2 * t;
    }
    else
    {
      xval = 4 - 2 * (t - 2);
    }
    transform.localPosition = Vector3.right * xval;
  }
}
