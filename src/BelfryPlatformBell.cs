/*
 * A swinging bell struck by its mallet every 4 seconds. A registered blast within 4 units of the
 * point one unit in front of the bell also rings it. Each ring plays ding, sends that point to
 * BellFadeManager.Ripple and restarts the scale wobble. startT sets the phase. With no mallet,
 * only blasts ring it.
 */
using UnityEngine;

public class BelfryPlatformBell : MonoBehaviour, HasOnBlast
{
  public float startT;

  private float t;
  private float dingT;

  public Transform mallet;
  public Transform bell;
  public AudioSource ding;

  private bool registered;

  private void Start()
  {
    t = startT;
    dingT = 100;
  }
  private void Update()
  {
    if (!registered)
    {
      MarbleControl mc = FindObjectOfType<MarbleControl>();
      if (mc != null)
      {
        mc.RegisterBlast(this);
        registered = true;
      }
    }

    t += Time.deltaTime;
    dingT += Time.deltaTime;

    // A ring fires when t passes a multiple of 4 this frame. This check runs before t wraps at 8,
    // so passing 8 still counts.
    if (mallet != null &&
        Mathf.Floor(t / 4) != Mathf.Floor((t - Time.deltaTime) / 4))
    {
      ding.Play();
      BellFadeManager.Ripple(bell.position + bell.forward);
      dingT = 0;
    }

    if (t >= 8)
    { t -= 8; }
    float bellSwingT = Mathf.Cos(0.25f * Mathf.PI * t);
    // Because 99 is an odd power, the first term stays near 0 except near t = 0 and t = 4, where
    // it snaps to +0.8 or -0.8. This gives mallet angles of 60 and -240 degrees.
    float malletSwingT = 0.8f * Mathf.Pow(bellSwingT, 99) + 0.2f * bellSwingT;

    float stretch =
      Mathf.Sin(2 * Mathf.PI * 196 * dingT) * Mathf.Pow(2, -2 * dingT);

    if (mallet != null)
    {
      mallet.localRotation =
        Quaternion.Euler(-90 + 150 * malletSwingT, -90, 90);
    }
    bell.localScale = new Vector3(1 - 0.06f * stretch,
        1 + 0.06f * stretch, 1);
  }
  public void OnBlast(Vector3 position)
  {
    if ((position - bell.position - bell.forward).magnitude < 4)
    {
      ding.Play();
      BellFadeManager.Ripple(bell.position + bell.forward);
      dingT = 0;
    }
  }
}
