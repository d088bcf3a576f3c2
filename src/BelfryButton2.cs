/*
 * Forwards collisions on this object to a BelfryButton, so this collider can press that button
 * too.
 */
using UnityEngine;

public class BelfryButton2 : MonoBehaviour
{
  public BelfryButton button;

  private void OnCollisionEnter(Collision collision)
  {
    button.ProcessOtherCollision(collision);
  }
}
