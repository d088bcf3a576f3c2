/*
 * After FallDown, turns the object from its starting local rotation to identity with a small
 * bounce. st takes the largest of a fall curve, a rebound curve and zero. Load of a triggered
 * state jumps t to 2, the rest pose.
 */
using UnityEngine;

public class BelfryFP : Saveable
{
  private float t = -1;
  private Quaternion baseRotation;

  private void Start()
  {
    baseRotation = transform.localRotation;
  }
  private void Update()
  {
    if (t > -0.5f)
    {
      t += Time.deltaTime;
      // st1 reaches 0 at t = 1.3. st2 then rebounds to about 0.07 near t = 1.64 and drops below 0
      // near t = 1.98.
      float st1 = 1 - t * t / 1.69f;
      float st2 = -(t - 1.3f) * (t - 1.3f) / 1.69f + 0.4f * (t - 1.3f);
      float st = Mathf.Max(new float[]{st1, st2, 0});
      if (t > 2)
      {
        t = 2;
      }
      transform.localRotation = Quaternion.Slerp(Quaternion.identity,
          baseRotation, st);
    }
  }
  public void FallDown()
  {
    if (t < 0)
    {
      t = 0;
      AudioSource a = GetComponent<AudioSource>();
      if (a != null)
      { a.Play(); }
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
      t = 2;
    }
  }
}
