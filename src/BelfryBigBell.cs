/*
 * A bell that rings when a registered blast lands within 10 units, sending its symbol to the
 * manager and starting a decaying squash-and-stretch of its scale. Both clocks run at the
 * AudioSource's pitch.
 */
using UnityEngine;

public class BelfryBigBell : MonoBehaviour, HasOnBlast
{
  public BelfryTopBellManager manager;
  public string symbol;

  private float t;
  private float dingT;
  private AudioSource ding;

  private bool registered;

  private void Start()
  {
    t = 0;
    // Starting dingT at 100 makes the wobble factor 2^-200, so the bell starts effectively still.
    dingT = 100;
    ding = GetComponent<AudioSource>();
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

    t += Time.deltaTime * ding.pitch;
    dingT += Time.deltaTime * ding.pitch;

    // The wobble makes 196 oscillations per unit of dingT, and its amplitude halves every half
    // unit.
    float stretch =
      Mathf.Sin(2 * Mathf.PI * 196 * dingT) * Mathf.Pow(2, -2 * dingT);
    transform.localScale = new Vector3(1 - 0.06f * stretch,
        1 + 0.06f * stretch, 1);
  }
  public void OnBlast(Vector3 position)
  {
    if ((position - transform.position).magnitude < 10)
    {
      ding.Play();
      dingT = 0;
      manager.AddSymbol(symbol);
    }
  }
}
