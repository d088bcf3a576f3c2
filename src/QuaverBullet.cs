/*
 * Flies from startPos to endPos in one second, then leaves a crystalBall there and destroys
 * itself.
 */
using UnityEngine;

public class QuaverBullet : MonoBehaviour
{
	public Vector3 startPos;
	public Vector3 endPos;
	
	public GameObject crystalBall;
	
	float t = 0f;
	
	void Update()
	{
		t += Time.deltaTime;
		this.transform.position = Vector3.Lerp(startPos, endPos, t);
		if (t >= 1)
		{
			Instantiate(this.crystalBall, this.transform.position, this.transform.rotation);
			Destroy(this.gameObject);
		}
	}
}
