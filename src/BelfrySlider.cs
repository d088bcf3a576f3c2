/*
 * Slides along local x between -6 and 6 in steps of 3, at 3 units per second, playing a sound
 * while it moves. A step is accepted only when within 0.3 of the current target, so a press in
 * mid-move is ignored. Save stores the step index, and Load snaps the slider to it.
 */
using UnityEngine;

public class BelfrySlider : Saveable
{
  private int targetPosition;
  private float pos;

  private void Update()
  {
    pos = Mathf.MoveTowards(pos, targetPosition * 3, Time.deltaTime * 3);
    transform.localPosition = Vector3.right * pos;

    AudioSource a = GetComponent<AudioSource>();
    if (Mathf.Abs(pos - targetPosition * 3) > 0.01f)
    {
      if (!a.isPlaying)
      { a.Play(); }
    }
    else
    {
      if (a.isPlaying)
      {
        a.Stop();
      }
    }
  }
  public void IncreasePosition()
  {
    if (Mathf.Abs(pos - targetPosition * 3) < 0.3f)
    {
      targetPosition += 1;
    }
    if (targetPosition > 2)
    { targetPosition = 2; }
  }
  public void DecreasePosition()
  {
    if (Mathf.Abs(pos - targetPosition * 3) < 0.3f)
    {
      targetPosition -= 1;
    }
    if (targetPosition < -2)
    { targetPosition = -2; }
  }
  public override string Save()
  {
    return targetPosition.ToString();
  }
  public override void Load(string saveData)
  {
    targetPosition = int.Parse(saveData);
    pos = targetPosition * 3;
  }
}
