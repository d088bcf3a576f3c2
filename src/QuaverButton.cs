/*
 * Button the marble rolls over to damage the boss. Contact swaps material slot 1 to offMaterial,
 * and respawn restores onMaterial and rearms it. Registration with MarbleControl is retried each
 * frame until one exists.
 */
using UnityEngine;

public class QuaverButton : MonoBehaviour, HasOnRespawn
{
	public Material offMaterial;
	public Material onMaterial;
	public Quaver quaver;
	
	bool hit = false;

	private bool registered = false;
	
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
	}
	
	public void OnRespawn()
	{
		Material[] mats = this.GetComponent<Renderer>().materials;
		mats[1] = this.onMaterial;
		this.GetComponent<Renderer>().materials = mats;
		this.hit = false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<MarbleControl>() == null)
			return;
		
		Material[] mats = this.GetComponent<Renderer>().materials;
		mats[1] = this.offMaterial;
		this.GetComponent<Renderer>().materials = mats;
		
		// The hit flag makes later entries only repaint, so each button counts once per life.
		if (this.hit == false)
		{
			this.GetComponent<AudioSource>().Play();
			this.quaver.OnHitButton();
		}
		
		this.hit = true;
	}
}
