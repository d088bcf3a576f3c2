/*
 * Works as a combination lock. Each cylinder has a target step from 0 to 5, Update turns it toward
 * step × 60 degrees, and each Increase or Decrease method changes one target.
 */
using UnityEngine;

public class CavernBigDoorControl : MonoBehaviour
{
	public Transform[] cylinders;
	public BouncingTranslation[] locks;

	int[] targets;
	float[] timeouts;

	void Start()
	{
		targets = new int[cylinders.Length];
		timeouts = new float[cylinders.Length];
		for(int i = 0; i < cylinders.Length; i++)
		{
			targets[i] = 0;
			timeouts[i] = 0f;
		}
	}

	void Update()
	{
		for(int i = 0; i < cylinders.Length; i++)
		{
			timeouts[i] -= Time.deltaTime;
			Quaternion q = Quaternion.Euler(-90f - 60f * targets[i], 0f, 0f);
			// At 60 degrees a second one step takes exactly one second, which matches the
			// one-second timeout in ChangeCylinder.
			cylinders[i].localRotation = Quaternion.RotateTowards(cylinders[i].localRotation, q, Time.deltaTime * 60f);
		}
	}

	public void ChangeCylinder(int index, int dir)
	{
		if (timeouts[index] > 0f)
		{
			return;
		}
		timeouts[index] = 1f;
		targets[index] += dir;

		// Wraps the target into 0 to 5: 5 + 1 becomes 0, and 0 − 1 becomes 5.
		if(targets[index] >= 6)
		{
			targets[index] -= 6;
		}
		if(targets[index] < 0)
		{
			targets[index] += 6;
		}

		// The combination is checked only after an accepted change and reads indices 0 to 3, so at
		// least four cylinders are needed.
		if(targets[0] == 1 && targets[1] == 0 && targets[2] == 2 && targets[3] == 3)
		{
			foreach(BouncingTranslation t in locks)
			{
				t.Activate();
			}
		}

        GetComponent<AudioSource>().Play();
	}

	public void IncreaseOne()
	{
		ChangeCylinder(0, 1);
	}

	public void DecreaseOne()
	{
		ChangeCylinder(0, -1);
	}

	public void IncreaseTwo()
	{
		ChangeCylinder(1, 1);
	}
	public void DecreaseTwo()
	{
		ChangeCylinder(1, -1);
	}

	public void IncreaseThree()
	{
		ChangeCylinder(2, 1);
	}
	public void DecreaseThree()
	{
		ChangeCylinder(2, -1);
	}

	public void IncreaseFour()
	{
		ChangeCylinder(3, 1);
	}
	public void DecreaseFour()
	{
		ChangeCylinder(3, -1);
	}
}
