/*
 * Draws an aim preview and fires bullets for the shoot, grapple and teleport modules. Each frame
 * it hides the pooled aim dots and crosshair. While one of these modules' center alternate
 * controls is held, it simulates the trajectory with gravity sampled from GravityTrigger. A dot is
 * placed every substeps steps, and the crosshair goes where the path first hits geometry. Pressing
 * Triangle spawns a bullet for the active mode with the same start position and velocity as the
 * preview. wasFiring and fireTimer limit firing to one shot per press and block it briefly after
 * grappling.
 */
using EasyCurvedLine;
using System.Collections.Generic;
using UnityEngine;

public class ShootPower : MonoBehaviour
{
	/// <summary>
	/// Each boost adds 1.2 to the teleport speed multiplier.
	/// </summary>
	public int teleportBoosts;
	public float strength = 30.0f;
	public float grappleMult = 2.0f;
	public float teleportMult = 1.25f;

	/// <summary>
	/// Size of the aim-dot pool and also the preview length in dots.
	/// </summary>
	public int maxSpheres = 20;
	public int substeps = 5;
	public float timestep = 0.2f;

	public GameObject aimDotPrefab;
	public GameObject crosshairPrefab;

	// Bullet prefabs
	public GameObject bulletPrefab;
	public GameObject bulletPrefab2;
	public GameObject bulletPrefab3;

	// Bullet materials
	public Material shootCH;
	public Material grappleCH;
	public Material teleportCH;
	public Material shootAD;
	public Material grappleAD;
	public Material teleportAD;

	public AudioSource gunSource;
	public AudioClip shootClip;

	private List<GameObject> spheres;
	private GameObject crosshair;

	private Vector3 lastGrapplePoint = Vector3.zero;
	/// <summary>
	/// Starts large so aim assist cannot trigger before a grapple surface has been seen.
	/// </summary>
	private float lastGrappleTime = 999.0f;

	private bool wasFiring;
	/// <summary>
	/// Set to 0.1 while grappling and counted down afterwards; firing needs it below zero, so shots
	/// wait 0.1 s after a grapple ends.
	/// </summary>
	private float fireTimer;

	// Start is called before the first frame update
	void Start()
	{
		spheres = new List<GameObject>();
		for (int i = 0; i < maxSpheres; i++)
		{
			GameObject sphere = Instantiate(aimDotPrefab);
			sphere.SetActive(false);
			spheres.Add(sphere);
		}
		crosshair = Instantiate(crosshairPrefab);
		crosshair.SetActive(false);
	}

	// Update is called once per frame
	void Update()
	{
		// For testing only - change teleport boosts
		if (Input.GetKeyDown(KeyCode.O)) teleportBoosts--;
		if (Input.GetKeyDown(KeyCode.P)) teleportBoosts++;

		lastGrappleTime += Time.deltaTime;

		if (GetComponent<GrapplePower>().IsGrappling())
		{
			fireTimer = 0.1f;
			// Marking the trigger as already held means a press kept through the grapple needs a
			// fresh press before it can fire.
			wasFiring = true;
		}
		else
		{
			fireTimer -= Time.deltaTime;
		}

		crosshair.SetActive(false);

		for (int i = 0; i < maxSpheres; i++)
		{
			spheres[i].SetActive(false);
		}

		// && binds tighter than ||, so the not-grappling test applies only to the grapple term.
		if (ModuleLists.GetAltControl("shoot") > 0.5f || ModuleLists.GetAltControl("teleport") > 0.5f || ModuleLists.GetAltControl("grapple") > 0.5f && !GetComponent<GrapplePower>().IsGrappling())
		{
			// Example: strength 30, teleport with 2 boosts gives 30*(1.25+2.4)=109.5, and the
			// teleport upgrade triples that.
			float s = strength;
			if (ModuleLists.GetAltControl("grapple") > 0.5f)
				s *= grappleMult;
			if (ModuleLists.GetAltControl("teleport") > 0.5f)
				s *= teleportMult + teleportBoosts * 1.2f;
			if (ModuleLists.GetAltControl("shoot") > 0.5f && MarbleUpgrades.instance.moduleUpgrades[1])
				s *= 3;
			if (ModuleLists.GetAltControl("teleport") > 0.5f && MarbleUpgrades.instance.moduleUpgrades[11])
				s *= 3;

			// Simulate a bullet trajectory
			Vector3 pos = transform.position + transform.up * 0.2f;
			// The marble's own velocity is added, so the preview matches a bullet fired while
			// moving.
			Vector3 vel = transform.up * s + GetComponent<Rigidbody>().velocity;

			Vector3 currPos = pos;
			Vector3 currVel = vel;

			for (int i = 1; i <= maxSpheres * substeps; i++)
			{
				Vector3 nextPos = currPos;
				Vector3 nextVel = currVel;

				// Set up the timestep
				float timestep = this.timestep / substeps;
				if (ModuleLists.GetAltControl("grapple") > 0.5f)
					timestep /= grappleMult;
				if (ModuleLists.GetAltControl("teleport") > 0.5f)
					timestep /= teleportMult;

				// Velocity Verlet
				nextVel += GravityTrigger.GetGravityAtPoint(currPos + currVel * timestep / 2) * timestep;
				nextPos += (currVel + nextVel) / 2 * timestep;

				// Update velocity
				currVel = nextVel;

				// Check if the next step hits anything (ignore triggers)
				if (Physics.Raycast(currPos, nextPos - currPos, out RaycastHit hit, Vector3.Distance(currPos, nextPos), ~((1 << 9) | (1 << 15))))
				{
					Vector3 cpos = hit.point + 0.05f * hit.normal;
					Quaternion cqat = Quaternion.FromToRotation(Vector3.up, hit.normal);

					// Collision
					crosshair.SetActive(true);
					if (ModuleLists.GetAltControl("teleport") > 0.5f)
						crosshair.GetComponent<Renderer>().material = teleportCH;
					else if (ModuleLists.GetAltControl("grapple") > 0.5f)
						crosshair.GetComponent<Renderer>().material = grappleCH;
					else
						crosshair.GetComponent<Renderer>().material = shootCH;
					crosshair.transform.position = cpos;
					crosshair.transform.rotation = cqat;
					// Scale grows with the square root of distance: a hit 100 units away gives
					// 10/30 ≈ 0.33.
					crosshair.transform.localScale = Vector3.one * (Mathf.Pow(Vector3.Distance(hit.point, transform.position), 0.5f) / 30.0f);
					break;
				}
				else
				{
					// With substeps 5, steps 5, 10, 15… light dots 0, 1, 2…; the loop bound keeps
					// the index inside the pool.
					if (i % substeps == 0)
					{
						spheres[i / substeps - 1].SetActive(true);
						if (ModuleLists.GetAltControl("teleport") > 0.5f)
							spheres[i / substeps - 1].GetComponent<Renderer>().material = teleportAD;
						else if (ModuleLists.GetAltControl("grapple") > 0.5f)
							spheres[i / substeps - 1].GetComponent<Renderer>().material = grappleAD;
						else
							spheres[i / substeps - 1].GetComponent<Renderer>().material = shootAD;
						spheres[i / substeps - 1].transform.position = nextPos;
					}
				}

				currPos = nextPos;
			}

			// If you are holding the grapple, check if you are pointing at a wall and save for later
			if (ModuleLists.GetAltControl("grapple") > 0.5f && Physics.Raycast(transform.position, transform.up, out var h2))
			{
				var surface = h2.collider.GetComponent<SonicSurface>();
				
				if (surface != null && surface.material.allowsGrapple)
				{
					lastGrapplePoint = h2.point;
					lastGrappleTime = 0.0f;
				}
			}

			// Fire a bullet when the trigger is pressed
			if (InputSystem.GetControl("Triangle") > 0.5f && fireTimer < 0.0f)
			{
				if (!wasFiring)
				{
					GameObject bullet;
					if (ModuleLists.GetAltControl("teleport") > 0.5f)
						bullet = Instantiate(bulletPrefab3);
					else if (ModuleLists.GetAltControl("grapple") > 0.5f)
						bullet = Instantiate(bulletPrefab2);
					else
						bullet = Instantiate(bulletPrefab);
					bullet.transform.position = pos;
					bullet.GetComponent<Rigidbody>().velocity = vel;

					// Non-grapple bullets start shrinking after 4 seconds, while grapple bullets
					// get this GrapplePower.
					if (ModuleLists.GetAltControl("grapple") <= 0.5f)
						bullet.GetComponent<ShrinkDestroy>().SetScaleTimer(4.0f);
					else
						bullet.GetComponent<GrappleBullet>().gp = GetComponent<GrapplePower>();

					// Recoil: a velocity change of 1% of the bullet's velocity, in the opposite
					// direction.
					GetComponent<Rigidbody>().AddForce(-vel * 0.01f, ForceMode.VelocityChange);
					gunSource.PlayOneShot(shootClip);

					// If you just fired a grapplebullet, aim in the direction of the wall you just shot
					// Grapplebullet aim assist!
					if (lastGrappleTime < 0.2f && ModuleLists.GetAltControl("grapple") > 0.5f)
						bullet.transform.position = lastGrapplePoint;
				}
				wasFiring = true;
			}
			else
			{
				wasFiring = false;
			}
		}
	}
}
