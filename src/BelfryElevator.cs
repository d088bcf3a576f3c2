/*
 * An elevator that travels between its start height and height units above it. A 0..1 progress t
 * moves toward destT at 0.2 per second, so a full trip takes 5 seconds. After the marble first
 * touches the platform, the elevator keeps tracking it. If the marble is more than 10 units above
 * or below and more than 6 units to the side, the elevator goes to the marble's end. If the marble
 * comes within 1 unit horizontally, the elevator heads for the other end, once per entry. The
 * platform moves through Rigidbody.MovePosition in FixedUpdate.
 */
using UnityEngine;

public class BelfryElevator : MonoBehaviour
{
  private MarbleControl marble;
  private float top;
  private float bottom;
  public float height = 48;
  private float t;
  private float destT;

  private bool ballInside;

  private void Start()
  {
    marble = null;
    bottom = transform.position.y;
    top = bottom + height;
  }
  private void FixedUpdate()
  {
    if (marble != null)
    {
      float yDiff = marble.transform.position.y - transform.position.y;
      float hDiff = Vector3.ProjectOnPlane(
        marble.transform.position - transform.position, Vector3.up).magnitude;
      if (Mathf.Abs(yDiff) > 10 && hDiff > 6)
      {
        if (yDiff > 0 && destT < 0.5f)
        { destT = 1; }
        else if (yDiff < 0 && destT > 0.5f)
        { destT = 0; }
      }

      if (hDiff > 6)
      { ballInside = false; }
      // ballInside limits the toggle to the first frame within 1 unit. It only resets once the
      // marble is more than 6 units away.
      if (hDiff < 1)
      {
        if (!ballInside)
        {
          if (destT < 0.5f)
          { destT = 1; }
          else
          { destT = 0; }
        }
        ballInside = true;
      }
    }

    t = Mathf.MoveTowards(t, destT, Time.deltaTime / 5f);

    // The curve is quadratic over the first and last 20% and linear between. The pieces join at
    // 0.125 and 0.875, with slope 1.25 on both sides of each join.
    float vt;
    if (t < 0.2f)
    {
      vt = 25f / 8f * t * t;
    }
    else if (t < 0.8f)
    {
      vt = 5f / 4f * (t - 0.2f) + 0.2f * 0.2f * 25f / 8f;
    }
    else
    {
      vt = 1 - 25f / 8f * (1 - t) * (1 - t);
    }

    Vector3 newPosition = transform.position;
    newPosition.y = Mathf.Lerp(bottom, top, vt);

    // Pitch follows speed with a floor of 0.5. The top speed, 1.25*0.2*48 = 12 units per second,
    // gives pitch 1.5.
    float vel = (newPosition.y - transform.position.y) / Time.deltaTime;
    AudioSource a = GetComponent<AudioSource>();
    if (Mathf.Abs(vel) < 0.01f)
    {
      if (a.isPlaying)
      {
        a.Stop();
      }
    }
    else
    {
      if (!a.isPlaying)
      {
        a.Play();
      }
      a.pitch = Mathf.Max(0.5f, Mathf.Abs(vel) / 8);
    }

    GetComponent<Rigidbody>().MovePosition(newPosition);
  }
  private void OnCollisionEnter(Collision collision)
  {
    if (collision.collider.GetComponent<MarbleControl>() != null)
    {
      marble = collision.collider.GetComponent<MarbleControl>();
    }
  }
}
