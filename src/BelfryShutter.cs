/*
 * Lifts 24 slats as height grows. Each time a slat reaches its top, a click plays, unless the jump
 * in height is 0.8 or more. When height passes 1, callback fires once. Save and Load keep only
 * that flag, not the height. Each frame, the music layer's volume is set from the camera's height
 * and distance.
 */
using UnityEngine;
using UnityEngine.Events;

public class BelfryShutter : Saveable
{
  private float height = 0;
  public VerticalMixingSynced music;
  public int musicInd;
  public Transform[] slats;
  private bool done;
  public UnityEvent callback;
  private void Start()
  {
    UpdateHeight(0);
  }
  private void Update()
  {
    // The first factor is 1 when the camera is at 180 or below and 0 at 200. The second is the
    // clamped height minus 0.7*(distance/100)^0.7. For example, height 1 seen from 100 units away
    // gives 0.3.
    music.SetVolume(musicInd,
        Mathf.Clamp01(
          (200 - Camera.main.transform.position.y) / 20) *
        (Mathf.Clamp01(height) - 0.7f * Mathf.Pow(Mathf.Clamp01(
        (Camera.main.transform.position - transform.position).magnitude *
        0.01f), 0.7f)));
  }
  private void UpdateHeight(float oldHeight)
  {
    for (int i = 0; i < 24; i++)
    {
      if (-0.5f * i + 12 * height > 0.5f &&
          -0.5f * i + 12 * oldHeight <= 0.5f && height - oldHeight < 0.8f)
      {
        GetComponent<AudioSource>().Play();
      }
      // Slat i sits at 12*height - 0.5i, capped at 0.5. The last slat, 23, reaches the cap at
      // height 1.
      float t = Mathf.Min(-0.5f * i + 12 * height, 0.5f);
      slats[i].transform.localPosition = Vector3.up * t;
    }

    if (height > 1 && !done)
    {
      done = true;
      callback.Invoke();
    }
  }
  public void SetHeight(float newHeight)
  {
    float oldHeight = height;
    height = newHeight;
    UpdateHeight(oldHeight);
  }
  public float GetHeight()
  {
    return height;
  }
  public override string Save()
  {
    return done.ToString();
  }
  public override void Load(string saveData)
  {
    done = bool.Parse(saveData);
  }
}
