/*
 * Sums the scale-adjusted mass resting on the button every physics step and keeps the highest
 * total seen. It eases a needle toward that total, plays a rising click at each tenth of the dial
 * and fires callback once when the dial is full. The needle value is saved and restored, so a full
 * button stays activated after loading.
 */
using UnityEngine;
using UnityEngine.Events;
public class WeightButton : Saveable {

	


	private float totalWeight = 0;
	private float maxWeight = 0;
	private float t = 0;
	public Transform needle;
	void OnCollisionStay(Collision collision) {
		if(collision.rigidbody!=null){
			totalWeight += collision.rigidbody.mass/Mathf.Pow(transform.lossyScale.x, 3);
		}
	}

	private bool activated = false;

	public UnityEvent callback;
	void FixedUpdate(){
		if(totalWeight > maxWeight){
			maxWeight = totalWeight;
		}

		// A peak weight of 80 fills the dial, and t only ever rises.
		float newT = maxWeight/80f;
		float oldT = t;
		if(newT > t){
			t = Mathf.Clamp01(Mathf.MoveTowards(t, newT, Time.deltaTime * (0.5f + 2f * Mathf.Abs(newT-t))));
		}


		needle.localRotation = Quaternion.Euler(-120 + 60*t, -90, 90);

		float last = Mathf.Floor(oldT*10);
		// This makes the first movement off zero always click.
		if(oldT==0 && t>0){
			last = -1;
		}
		float current = Mathf.Floor(t*10);
		if(last != current){
			var audio = GetComponent<AudioSource>();
			audio.pitch = 1 + current/10;
			audio.Play();
		}

		totalWeight = 0;
		if(!activated && t >= 0.999){
			activated = true;
			callback.Invoke();
		}
	}
	public override string Save(){
		return ""+t;
	}
	public override void Load(string saveData){
		t = float.Parse(saveData);
		if(t >= 0.999){
			activated = true;
		}
	}




}
