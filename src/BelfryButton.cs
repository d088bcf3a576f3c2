/*
 * A button that can be pressed once. The first marble contact, direct or forwarded through
 * ProcessOtherCollision, plays a sound, fires callback and sinks the button 0.3 units over 0.3 s.
 * While t is -1 the button is unpressed. Load of a pressed state sets the sunk pose without firing
 * callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class BelfryButton : Saveable
{
  private float t = -1;
  public UnityEvent callback;

  private void Update()
  {
    // Movement runs only after a press, and t stops at 0.3.
    if (t > -0.5f)
    {
      t += Time.deltaTime;
      if (t > 0.3f)
      {
        t = 0.3f;
      }
      transform.localPosition = -Vector3.up * t;
    }
  }
  private void OnCollisionEnter(Collision collision)
  {
    if (collision.collider.GetComponent<MarbleControl>() != null)
    {
      if (t < 0)
      {
        t = 0;
        GetComponent<AudioSource>().Play();
        callback.Invoke();
      }
    }
  }
  public void ProcessOtherCollision(Collision collision)
  {
    if (collision.collider.GetComponent<MarbleControl>() != null)
    {
      if (t < 0)
      {
        t = 0;
        GetComponent<AudioSource>().Play();
        callback.Invoke();
      }
    }
  }
  public override string Save()
  {
    return (t >= 0).ToString();
  }
  public override void Load(string saveData)
  {
    if (bool.Parse(saveData))
    {
      t = 0.3f;
    }
  }
}
