/*
 * HammerTime swings the hammer from -21.5 to -90 degrees at 1000 degrees per second. At -90 it
 * launches a cart resting at this end, forward from the beginning or backward from the end, then
 * returns at 200 degrees per second.
 */
using UnityEngine;

public class RailEnd : MonoBehaviour
{
	public Transform hammer;
	public Minecart minecart;
	
	public float speed = 10f;
	public bool isBeginning = true;
	
	float rot = -21.5f;
	float rotDir = -1f;
	
	void Update()
	{
		if (this.rotDir > 0f)
			this.rot -= 1000f * Time.deltaTime;
		else
			this.rot += 200f * Time.deltaTime;
		
		if (rot > -21.5f)
			this.rot = -21.5f;
		
		if (this.rot < -90f)
		{
			this.rot = -90f;
			
			if (rotDir > 0f)
			{
				this.rotDir = -1f;
				if (isBeginning && minecart.GetPercentage() < 0.0001f)
				{
					minecart.SetSpeed(this.speed);
					minecart.PlayHammerSound();
				}
				if (!isBeginning && minecart.GetPercentage() > 0.9999f)
				{
					minecart.SetSpeed(-this.speed);
					minecart.PlayHammerSound();
				}
			}
		}
		
		this.hammer.localRotation = Quaternion.Euler(this.rot, 0f, 0f);
	}
	
	public void HammerTime()
	{
		this.rotDir = 1f;
	}
}
