/*
 * After StartTimer, swings over a 3-second cycle. When t passes 0.2, it sends kairal a point 20
 * units along -right and 3 along -forward from the hammer. ct moves the rotation from -150 to -90
 * degrees over 0.2 s, holds it until 2.5 s, and returns by 3 s. t then goes back to idle at -1.
 */
using UnityEngine;

public class BelfryHammer : MonoBehaviour
{
  private float t = -1;
  public Kairal kairal;

  private void Update()
  {
    if (t > -0.5f)
    {
      t += Time.deltaTime;
      if (t > 3)
      {
        t = -1;
      }
    }

    if (t > 0.2f && t - Time.deltaTime <= 0.2f)
    {
      kairal.NotifyHammer(transform.position - transform.right * 20 -
          transform.forward * 3);
    }

    float ct; // creation t
    if (t < 0)
    {
      ct = 0;
    }
    else if (t < 0.2f)
    {
      ct = 5 * t;
    }
    else if (t < 2.5f)
    {
      ct = 1;
    }
    else if (t < 3)
    {
      ct = 2 * (3 - t);
    }
    else
    {
      ct = 0;
    }
    transform.localRotation = Quaternion.Euler(-150 + 60 * ct, 0, 90);
  }
  public void StartTimer()
  {
    // The call is ignored while a cycle is running or when kairal is unset.
    if (t < -0.5f && kairal != null)
    {
      t = 0;
      GetComponent<AudioSource>().Play();
    }
  }
}
