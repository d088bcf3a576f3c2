/*
 * Boss that chases the player's minecart by replaying the cart's recent path with a lag. Update
 * records the cart into a 30-slot ring every 0.1 s over a 3 s window, and a playhead that speeds
 * up from zero reads it back through SetNewPosition. While buttons remain, it aims its eye ahead
 * of the cart and fires bullets. When OnHitButton brings buttonsLeft to zero, reverseT runs down,
 * the boss rides back along the last spline, and past its start it flies off and is destroyed,
 * spawning rewards. OnRespawn restores the starting state.
 */
using UnityEngine;

public class Quaver : Saveable, HasOnRespawn
{
	public Minecart minecart;
	public Transform eye;
	public GameObject bulletPrefab;
	public GameObject explosionPrefab;
	public GameObject ionCellPrefab;
	public GameObject corePrefab;
	public BossMinecartTrack bmt;
	public Transform cartPlaces;
	public MinecartTrackContinuity toRemoveCutscene;
	
	bool isOnTrack = true;
	/// <summary>
	/// Aim and fire countdown; it starts at -10, so the first active frame only resets it and no
	/// shot is fired.
	/// </summary>
	float targetT = -10f;
	int buttonsLeft = 20;
	/// <summary>
	/// Stays at 1 while chasing; after the last button it falls to -4, scaling both track speed and
	/// backward travel.
	/// </summary>
	float reverseT = 1f;

	// Store the Minecart positions for the last 3s, sampled once every 10th of a second (30 values)
	// Then, when Quaver hits the end of the track, start playing back the recorded data from the beginning
	// xyz = position, w = spline percentage
	Vector4[] positions;
	Quaternion[] rotations;
	bool begun = false;

	float recordT = 0f;
	float playT = 0f;
	/// <summary>
	/// Playback rate, ramped from 0 to 1 over 4 s.
	/// </summary>
	float speed = 0f;

	Dreamteck.Splines.SplineComputer lastSpline;
	double lastTrackPct;

	Vector3 targetPos;
	bool isFiring;

	float finalT = 0f;

	private bool registered = false;

	Vector3 startPos;
	Quaternion startRot;
	
	void Start()
	{
		// Seeds every slot with the spawn pose; the implicit Vector3 to Vector4 conversion leaves
		// w at 0.
		this.positions = new Vector4[30];
		this.rotations = new Quaternion[30];
		for (int i = 0; i < 30; i++)
		{
			positions[i] = this.transform.position;
			rotations[i] = this.transform.rotation;
		}
		this.startPos = this.transform.position;
		this.startRot = this.transform.rotation;
	}
	
	void Update()
	{
		if (this.registered == false)
		{
			MarbleControl mc = GameObject.FindObjectOfType<MarbleControl>();
			if (mc != null)
			{
				mc.RegisterRespawn(this);
				this.registered = true;
			}
		}
	
		if (!begun)
			return;
		
		recordT += Time.deltaTime;
		if (recordT >= 3f)
			recordT -= 3f;
		
		// 30 positions over 3s: Set i = indexOfCurrentPosition
		
		int i = Mathf.FloorToInt(recordT * 10f) % 30;
		// Slot index of the previous frame, so each slot is written once. For example, recordT
		// 1.29 to 1.31 gives last 12 and i 13, so slot 13 is written.
		int last = Mathf.FloorToInt((recordT - Time.deltaTime) * 10f) % 30;
		
		if (i != last)
		{
			this.positions[i] = new Vector4(minecart.transform.position.x, minecart.transform.position.y, minecart.transform.position.z, (float) minecart.GetPercentage());
			this.rotations[i] = minecart.transform.rotation;
		}
		
		// Playback starts 0.1 s after recording. Because speed ramps up over 4 s, the playhead
		// covers only about 2 s while recording covers 4 s, leaving the boss roughly 2 s behind
		// the cart.
		if (playT > 0.01f || recordT > 0.1f)
		{
			speed += Time.deltaTime / 4f;
			if (speed > 1f)
				speed = 1f;
			
			this.playT += Time.deltaTime * speed;
			
		}
		
		if (playT >= 3f)
			playT -= 3f;
		
		SetNewPosition(playT);
		
		// The aim countdown only runs before all buttons are hit.
		if (reverseT >= 0.999f)
			this.targetT -= Time.deltaTime;
		
		// While targetT is negative: on the frame it crosses 0 a target is chosen, the eye turns
		// toward it until -1, then the shot fires. The timer resets to -0.2 + 0.2 * buttonsLeft,
		// so the gap is 3.8 s with 20 buttons and 0.8 s with 5.
		if (targetT < 0f)
		{
			// The boss has 1 second to aim at its shot, and then it will fire the shot at that time
			if (targetT + Time.deltaTime >= 0f)
			{
				// Points 80m ahead of the minecart
				
				double travelPct = minecart.GetPercentage();
				// A negative cart percentage, or a point 80 m ahead that reaches the spline end,
				// cancels this shot.
				if (travelPct < 0f)
				{
					isFiring = false;
				}
				else
				{
					double destT = minecart.spline.Travel(travelPct, 80f, Dreamteck.Splines.Spline.Direction.Forward);
					if (destT >= 1f)
					{
						isFiring = false;
					}
					else
					{
						Dreamteck.Splines.SplineSample ss = new Dreamteck.Splines.SplineSample();
						minecart.spline.Evaluate(destT, ss);
						
						isFiring = true;
						
						// From -2 to 2 as a multiple of 3 gives from -6 to 6m to the left / right - 12m total
						int position = Random.Range(-2, 3);
						
						this.targetPos = ss.position + ss.right * 3f * position;
					}
				}
			}
			else if (targetT < -1f)
			{
				this.targetT = -0.2f + 0.2f * buttonsLeft;
				if (isFiring)
				{
					GameObject bullet = Instantiate(this.bulletPrefab, this.eye.position, this.eye.rotation);
					bullet.GetComponent<QuaverBullet>().startPos = this.eye.position;
					bullet.GetComponent<QuaverBullet>().endPos = this.targetPos;
					this.GetComponent<AudioSource>().Play();
				}
			}
			
			// The eye turns at most 90 degrees per second toward the target.
			Quaternion quat = Quaternion.LookRotation(this.targetPos - this.eye.position);
			this.eye.rotation = Quaternion.RotateTowards(this.eye.rotation, quat, 90f * Time.deltaTime);
		}
		
		if (buttonsLeft <= 0)
		{
			// reverseT falls 1 per second and is clamped at -4, so track speed goes from 20 to 0
			// in 1 s and reaches -80 after 5 s.
			this.reverseT -= Time.deltaTime;
			if (reverseT < -4f)
				reverseT = -4f;
			bmt.constantSpeed = 20f * reverseT;
		}
	}
	
	public void BeginBattle()
	{
		if (this.begun)
			return;
		
		begun = true;
		this.GetComponent<DelayShowTitle>().ShowTitle();
	}
	
	void SetNewPosition(float positionT)
	{
		// After the last button the ring is ignored; the boss moves along lastSpline at 20 *
		// |reverseT| m/s, in the direction given by reverseT's sign.
		if (this.reverseT < 0.999f)
		{
			// At the spline start, finalT counts 1 s while the boss drifts and slows by (1 -
			// finalT). Then it is removed, explodes and spawns its rewards; Destroy takes effect
			// at frame end, so the lines after it still run.
			if (this.lastTrackPct <= 0d)
			{
				this.finalT += Time.deltaTime;
				if (this.finalT >= 1f)
				{
					DummyEnemySaver.Create(this.identifier);
					Destroy(this.gameObject);
					this.toRemoveCutscene.nextCutsceneStart = null;
					Instantiate(this.explosionPrefab, this.transform.position, this.transform.rotation);
					
					// Six ion cells are spawned only when the ion flag is 0, placed on a 5 m
					// circle at 60 degree steps.
					if (BossFlagSaving.GetBossIons() == 0)
					{
						BossFlagSaving.SetBossIons(150);
						
						for (int i = 0; i < 6; i++)
						{
							GameObject cell = Instantiate(this.ionCellPrefab, this.transform.position, Quaternion.identity);
							cell.GetComponentInChildren<IonCell>().notInSaveFile = true;
							cell.AddComponent<FlyToPoint>().targetPosition = new Vector3(814.6f + 5f * Mathf.Cos(Mathf.PI * 2f / 6f * i), -412.4f, -248f + 5f * Mathf.Sin(Mathf.PI * 2f / 6f * i));
						}
					}
					
					Instantiate(this.corePrefab, this.transform.position, Quaternion.identity).AddComponent<FlyToPoint>().targetPosition = new Vector3(814.6f, -411.4f, -248f);
				}
				
				this.transform.position += (this.transform.forward - 0.2f * this.transform.up) * this.reverseT * 20f * Time.deltaTime * (1f - this.finalT);
				return;
			}
			
			this.lastTrackPct = this.lastSpline.Travel(this.lastTrackPct, 20f * Mathf.Abs(this.reverseT) * Time.deltaTime, this.reverseT > 0f ? Dreamteck.Splines.Spline.Direction.Forward : Dreamteck.Splines.Spline.Direction.Backward);
			Dreamteck.Splines.SplineSample ss = new Dreamteck.Splines.SplineSample();
			this.lastSpline.Evaluate(this.lastTrackPct, ss);
			this.transform.position = ss.position;
			this.transform.rotation = ss.rotation;
			return;
		}
		
		// Example: playT 2.95 gives prev 29, next wraps to 0, and interpolationAmount 0.5.
		int prev = Mathf.FloorToInt(positionT * 10f);
		
		int next = prev + 1;
		if (next >= 30)
			next -= 30;
		
		int further = prev + 2;
		if (further >= 30)
			further -= 30;
		
		int earlier = prev - 1;
		if (earlier < 0)
			earlier += 30;
		
		float interpolationAmount = positionT * 10f % 1f;
		
		Vector3 prevPos = this.positions[prev];
		Vector3 nextPos = this.positions[next];
		
		Quaternion prevRot = this.rotations[prev];
		Quaternion nextRot = this.rotations[next];
		
		// Slots with w >= 0 are re-evaluated on the current spline; a negative w keeps the raw
		// recorded pose.
		if (this.positions[prev].w >= 0f)
		{
			Dreamteck.Splines.SplineSample prevSS = new Dreamteck.Splines.SplineSample();
			this.minecart.spline.Evaluate(this.positions[prev].w, prevSS);
			prevPos = prevSS.position;
			prevRot = prevSS.rotation;
		}
		
		if (this.positions[next].w >= 0f)
		{
			Dreamteck.Splines.SplineSample nextSS = new Dreamteck.Splines.SplineSample();
			this.minecart.spline.Evaluate(this.positions[next].w, nextSS);
			nextPos = nextSS.position;
			nextRot = nextSS.rotation;
		}
		
		// Tracks the interpolated percentage so the backward ride begins where playback stopped.
		this.lastTrackPct = Mathf.Lerp(this.positions[prev].w, this.positions[next].w, interpolationAmount);
		this.lastSpline = this.minecart.spline;
		
		this.transform.position = Vector3.Lerp(prevPos, nextPos, interpolationAmount);
		this.transform.rotation = Quaternion.Slerp(prevRot, nextRot, interpolationAmount);
		
		this.isOnTrack = positions[prev].w >= 0f;
	}
	
	/// <summary>
	/// Returns 0 to 1 while chasing and reverseT (1 down to -4) afterwards; used as the music
	/// pitch.
	/// </summary>
	public float GetSpeed()
	{
		if (reverseT < 0.999f)
			return reverseT;
		return speed;
	}
	
	public bool HasBegun()
	{
		return this.begun;
	}
	
	public bool IsOnTrack()
	{
		return this.isOnTrack;
	}
	
	public void OnHitButton()
	{
		this.buttonsLeft--;
		if (this.buttonsLeft <= 0)
			this.cartPlaces.gameObject.SetActive(false);
	}

	/// <summary>
	/// Undoes all battle progress so the fight can be restarted; the ring is reseeded with the
	/// spawn pose.
	/// </summary>
	public void OnRespawn()
	{
		this.buttonsLeft = 20;
		this.cartPlaces.gameObject.SetActive(true);
		this.begun = false;
		this.transform.position = this.startPos;
		this.transform.rotation = this.startRot;
		this.positions = new Vector4[30];
		this.rotations = new Quaternion[30];
		for (int i = 0; i < 30; i++)
		{
			positions[i] = this.transform.position;
			rotations[i] = this.transform.rotation;
		}
		this.recordT = 0f;
		this.playT = 0f;
		this.speed = 0f;
		this.isOnTrack = true;
		this.lastTrackPct = 0;
		this.targetT = -10f;
		this.isFiring = false;
		this.reverseT = 1f;
		this.bmt.constantSpeed = 20f * this.reverseT;
		this.finalT = 0f;
	}

	/// <summary>
	/// Stores whether every button was hit, as "True" or "False".
	/// </summary>
	public override string Save()
	{
		return (this.buttonsLeft <= 0).ToString();
	}

	public override void Load(string saveData)
	{
		bool.Parse(saveData);
	}
}
