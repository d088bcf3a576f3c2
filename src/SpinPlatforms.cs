/*
 * Each SpinToNext, ignored mid-spin, turns 480 degrees over 3 s, easing out with (2 - t) * t. Each
 * spin ends 120 degrees past its start, and the start angle is kept below 360.
 */
using UnityEngine;

public class SpinPlatforms : MonoBehaviour
{
	float targetY;
	float previousY;
	
	float t = 0f;
	
	void Update()
	{
		t += Time.deltaTime / 3f;
		t = Mathf.Clamp01(t);
		
		float spinnerVal = Mathf.Lerp(this.previousY, this.targetY, (2f - t) * t); // t is reasonably slow out
		
		this.transform.localRotation = Quaternion.Euler(-90f, 0f, spinnerVal);
	}
	
	public void SpinToNext()
	{
		if (t < 1f)
			return;
		
		t = 0f;
		previousY = targetY;
		
		while (previousY >= 360f)
			previousY -= 360f;
		
		targetY = previousY + 480f;
		
		this.GetComponent<AudioSource>().Play();
	}
}
