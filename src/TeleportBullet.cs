/*
 * Teleports the marble to the spot where this bullet collides. Update grows the cage from 0 to 0.2
 * scale between 0.1 s and 0.3 s of life and raises the audio pitch with it. Collisions before 0.3
 * s do nothing and leave the bullet alive. A later collision moves the marble's rigidbody to the
 * bullet, zeroes its motion, shows lightning between the old and new positions, and destroys the
 * bullet.
 */
using UnityEngine;

public class TeleportBullet : MonoBehaviour
{
	public Transform cage;

	private float t;

	void Start()
	{
		
	}

	void Update()
	{
		t += Time.deltaTime;

		// At t=0.2: (0.1*5)*0.2 = 0.1 scale, so the pitch is 0.9.
		float scale = Mathf.Clamp01((t - 0.1f) * 5.0f) * 0.2f;

		cage.localScale = Vector3.one * scale;

		GetComponent<AudioSource>().pitch = 0.8f + scale;
	}

	void OnCollisionEnter(Collision collision) {
		// Any collision after 0.3 s destroys the bullet, whether or not a marble exists.
		if (t < 0.3f) return;
		MarbleControl marble = FindObjectOfType<MarbleControl>();
		if (marble != null)
		{
			Vector3 oldPos = marble.GetComponent<Rigidbody>().position;
			Vector3 newPos = GetComponent<Rigidbody>().position;
			marble.PlayTeleSound();
			marble.GetComponent<Rigidbody>().position = newPos;
			marble.GetComponent<Rigidbody>().velocity = Vector3.zero;
			marble.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			marble.camera.MakeVeryLoose();

			marble.teleLightning.set_points(oldPos, newPos);
			marble.teleLightning.gameObject.SetActive(true);
			marble.teleLightning.GetComponent<TimedDisable>().SetTimer();
		}
		Destroy(gameObject);
	}
}
