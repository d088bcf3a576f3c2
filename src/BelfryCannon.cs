/*
 * Any marble entering the trigger has its velocity replaced by 30 units per second straight up.
 */
using UnityEngine;

public class BelfryCannon : MonoBehaviour
{
  private void OnTriggerEnter(Collider other)
  {
    if (other.GetComponent<MarbleControl>() != null)
    {
      other.GetComponent<Rigidbody>().velocity = Vector3.up * 30;
    }
  }
}
