using UnityEngine;

public class VelocityBasedMusic : MonoBehaviour
{
	public Transform marble;
	public VerticalMixingLoopPoints vmlp;
	
	Vector3 lastPosition;
	Vector3 evenVelocity;
	
	bool isOdd = false;
	
	float internalSpeed;
	
	void Start()
	{
		this.lastPosition = marble.position;
		InvokeRepeating("SamplePosition", 0.5f, 0.5f);
	}
	
	void SamplePosition()
	{
		Vector3 currentPosition = marble.position;
		Vector3 oddVelocity = currentPosition - lastPosition;
		
		if (isOdd)
		{
			// To account for stale data between cutscenes, use the smaller speed of the two
			float speed = Mathf.Min(oddVelocity.magnitude, evenVelocity.magnitude);
			
			// Weird averaging in internal speed causes it to slowly adjust
			this.internalSpeed = (this.internalSpeed + speed) / 2f;
			
			if (internalSpeed < 1.5f)
				vmlp.SetSource(0); // calm
			else if (internalSpeed < 10f)
				vmlp.SetSource(1); // gentle
			else if (internalSpeed < 20f)
				vmlp.SetSource(2); // intense
			else
				vmlp.SetSource(3); // hype
		}
		else
		{
			evenVelocity = oddVelocity;
		}
		
		isOdd = !isOdd;
		lastPosition = currentPosition;
	}
}
