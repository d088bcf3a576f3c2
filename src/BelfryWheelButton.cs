/*
 * A collision while the wheel is within 5 degrees of its target adds 45 degrees to the target.
 * Both wheels then turn toward it at 45 degrees per second, with sound while turning. Because
 * OnCollisionStay does the same, a body that stays in contact keeps queuing steps. The target is
 * saved as text, and Load snaps both rotations to it.
 */
using UnityEngine;

public class BelfryWheelButton : Saveable
{
  public Transform wheel;
  public Transform wheel2;
  public float startRotation;
  private float targetRotation;
  private float currentRotation;

  private void Start()
  {
    currentRotation = startRotation;
    targetRotation = startRotation;
  }
  private void Update()
  {
    currentRotation = Mathf.MoveTowards(currentRotation, targetRotation,
      Time.deltaTime * 45);
    wheel.localRotation = Quaternion.Euler(-90, 0, currentRotation);
    wheel2.localRotation = Quaternion.Euler(0, 0, currentRotation);

    AudioSource a = wheel.GetComponent<AudioSource>();
    if (Mathf.Abs(currentRotation - targetRotation) > 0.01f)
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
  private void OnCollisionEnter(Collision collision)
  {
    // A 45-degree step takes 1 s, so the next one can be queued in its last 5 degrees, about 0.11
    // s.
    if (Mathf.Abs(targetRotation - currentRotation) < 5)
    {
      targetRotation += 45;
    }
  }
  private void OnCollisionStay(Collision collision)
  {
    if (Mathf.Abs(targetRotation - currentRotation) < 5)
    {
      targetRotation += 45;
    }
  }
  public override string Save()
  {
    return targetRotation.ToString();
  }
  public override void Load(string saveData)
  {
    targetRotation = float.Parse(saveData);
    currentRotation = targetRotation;
    // startRotation is also set to the loaded target.
    startRotation = targetRotation; // for resetting
  }
}
