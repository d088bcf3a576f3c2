/*
 * Destroys the object once delay, counted down each frame, drops below zero.
 */
using UnityEngine;

public class WFX_Demo_DeleteAfterDelay : MonoBehaviour {

	public float delay = 1.0f;

	void Update () {
	
		delay -= Time.deltaTime;

		if (delay < 0)
			Destroy (gameObject);
	}
}
