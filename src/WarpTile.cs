/*
 * When a marble enters the trigger, shifts its rigidbody by the offset from this tile to
 * destination. This keeps the marble's position relative to the tile.
 */
using UnityEngine;

public class WarpTile : MonoBehaviour {

    public Transform destination;
	private void OnTriggerEnter(Collider other)
	{
        if(other.GetComponent<MarbleControl>() != null)
        {
            other.GetComponent<Rigidbody>().position += destination.position - transform.position;
        }
    }
}
