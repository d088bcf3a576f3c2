/*
 * When it enters a trigger that has a WickerDissolve, it starts that dissolve from the bullet's
 * position.
 */
using UnityEngine;

public class BurningBullet : MonoBehaviour {

	private void OnTriggerEnter(Collider other)
	{
        WickerDissolve d = other.GetComponent<WickerDissolve>();
        if(d != null)
        {
            d.Dissolve(transform.position);
        }
    }
}
