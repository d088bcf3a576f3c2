/*
 * Warps the level around a moving observer. Each frame it tracks the observer's height in units of
 * absoluteUnit and scales geometryBase horizontally by e raised to that height, shifting it so the
 * observer stays where it is. Every 0.02 seconds it sends the observer position and scaled unit to
 * every material on the renderers tagged with UpdateMyShader, which Start gathers once.
 * FixedUpdate bends the marble's velocity to match the warp. The first Update that finds a
 * MarbleControl registers for respawn, so that OnRespawn can reset globalScale to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateHyperShader : MonoBehaviour, HasOnRespawn{
	public List<Shader> shaders = new List<Shader>();
	public Transform observer;
	public Transform geometryBase;
	public Rigidbody marbleBody;
	public float absoluteUnit = 20f;
	private float absoluteHeight;
	private float lastObserverY;
	private float globalScale = 1f;
	private List<Renderer> renderers;

	public static UpdateHyperShader instance;

	private bool registered = false;
	// Use this for initialization
	void Start () {
		instance = this;
		absoluteHeight = observer.position.y/absoluteUnit;
		lastObserverY = observer.position.y;

		renderers = new List<Renderer>();
		foreach(Renderer renderer in FindAll.GetAllInScene<Renderer>()){
			if(renderer.GetComponent<UpdateMyShader>()!=null){
				renderers.Add(renderer);
			}
		}

		foreach(Renderer renderer in renderers){
			// These huge bounds keep frustum culling from hiding the meshes, wherever the shader
			// ends up drawing them.
			renderer.GetComponent<MeshFilter>().mesh.bounds = new Bounds(new Vector3(0,0,0), new Vector3(10000,10000,10000));
		}
	}

	float timeAccum = 0;
	// Update is called once per frame
	void Update () {
		if(!registered && marbleBody.GetComponent<MarbleControl>()!=null){
			marbleBody.GetComponent<MarbleControl>().RegisterRespawn(this);
			registered = true;
		}
		timeAccum += Time.deltaTime;
		float interval = 0.02f;
		if(timeAccum>interval){
			timeAccum = 0;
			foreach(Renderer renderer in renderers){
				if(renderer!=null && renderer.enabled && renderer.gameObject.activeInHierarchy){
					for(int i=0;i<renderer.materials.Length;i++){
						renderer.materials[i].SetVector("_Observer", new Vector4(observer.position.x, observer.position.y, observer.position.z, 1));
						renderer.materials[i].SetFloat("_AbsoluteUnit", absoluteUnit * globalScale);
					}
				}
			}
		}
		// The height is built up from per-frame changes divided by globalScale. For example,
		// rising 20 with a unit of 20 at scale 1 adds 1, which widens the level by a factor of e.
		absoluteHeight += (observer.position.y - lastObserverY)/absoluteUnit/globalScale;
		lastObserverY = observer.position.y;

		float oldX = geometryBase.localScale.x;
		float oldY = geometryBase.localScale.y;
		float oldZ = geometryBase.localScale.z;
		
		float newX = globalScale*Mathf.Exp(absoluteHeight);
		float newY = globalScale;
		float newZ = globalScale*Mathf.Exp(absoluteHeight);
		geometryBase.localScale = new Vector3(newX, newY, newZ);

		// This scales the base about the observer. A horizontal offset of 10 grown by a ratio of 2
		// becomes 20, so the point under the observer does not move.
		float px = (geometryBase.position.x-observer.position.x)*(newX/oldX) + observer.position.x;
		float py = (geometryBase.position.y-observer.position.y)*(newY/oldY) + observer.position.y;
		float pz = (geometryBase.position.z-observer.position.z)*(newZ/oldZ) + observer.position.z;
		geometryBase.position = new Vector3(px, py, pz);
	}

	void FixedUpdate(){
		Vector3 velocity = marbleBody.velocity;
		float yVelocity = velocity.y;
		float horizontalVelocity = Mathf.Sqrt(velocity.x*velocity.x + velocity.z*velocity.z);
		if(horizontalVelocity == 0){ //Update for 'underwater' case
			return;
		}
		float slope = yVelocity/horizontalVelocity;
		// For slope s, the push is (-s, 1)/(s²+1) scaled by speed/absoluteUnit. Climbing at slope
		// 1 gives ds -0.5 and dt 0.5, so the marble gets an equal push backward and upward.
		float ds = -slope / (slope*slope + 1);
		float dt = 1 / (slope*slope + 1);
		float forceAmount = velocity.magnitude/absoluteUnit;
		float forceHorizontal = ds*forceAmount;
		float forceVertical = dt*forceAmount;

		Vector3 force = Vector3.up*forceVertical + Vector3.ProjectOnPlane(velocity, Vector3.up).normalized*forceHorizontal;
		marbleBody.AddForce(force, ForceMode.VelocityChange);
	}

	public float GetGlobalScale(){
		return globalScale;
	}
	public void SetGlobalScale(float scale){
		globalScale = scale;
	}

	/// <summary>
	/// Called through MarbleControl once Update has registered this object.
	/// </summary>
	public void OnRespawn(){
		SetGlobalScale(1);
	}
}
