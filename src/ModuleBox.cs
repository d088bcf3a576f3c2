/*
 * Animates a box of spheres opening after it has been activated, and saves whether it was
 * activated. ActivateBox raises two emissive materials from half to full color, plays the sound
 * and sets the activated flag. Update then advances a frame counter at 24 per second of game time.
 * Every sphere transform is recomputed from that counter each frame, so the pose depends only on
 * the frame count. Load with a saved true value jumps straight to the final pose without playing
 * sound.
 */
using UnityEngine;

public class ModuleBox : Saveable
{
	public Material material1;
	public Material material2;
	public Color color;
	private bool activated;
	private float frames;
	public Transform sphere6;
	public Transform sphere7;
	public Transform sphere10;
	public Transform sphere11;
	public Transform sphere9;
	public Transform sphere3;
	public Transform sphere4;
	public Transform sphere5;
	private void Awake()
	{
	}
	private void Start()
	{
		material1.SetColor("_EmissionColor", color / 2f);
		material2.SetColor("_EmissionColor", color / 2f);
	}
	/// <summary>
	/// Ease-in-out between a and b: t is clamped to 0..1, the first half accelerates quadratically
	/// and the second half mirrors it. With a=0, b=0.4: t=0.25 gives 0.4*2*0.0625=0.05, and t=0.75
	/// gives 0.4*(1-2*0.0625)=0.35.
	/// </summary>
	private float SmoothLerp(float a, float b, float t)
	{
		if (t < 0.0)
		{
			return a;
		}
		if (t > 1.0)
		{
			return b;
		}
		if (t < 0.5)
		{
			return a + (b - a) * 2f * t * t;
		}
		return a + (b - a) * (1f - 2f * (1f - t) * (1f - t));
	}
	private void Update()
	{
		if (activated)
		{
			// The counter is never capped; SmoothLerp's clamping holds each sphere at its final
			// pose once its time window has passed.
			frames += Time.deltaTime * 24f;
		}
		// Frames 0 to 20 lift spheres 6 and 9 by 0.4 and shrink spheres 10 and 5 from 1.08 to
		// 1.04.
		sphere6.localPosition = new Vector3(0f, SmoothLerp(0f, 0.4f, frames / 20f), -1f);
		sphere9.localPosition = new Vector3(0f, SmoothLerp(0f, 0.4f, frames / 20f), -1f);
		sphere10.localScale = Vector3.one * SmoothLerp(1.08f, 1.04f, frames / 20f);
		sphere5.localScale = Vector3.one * SmoothLerp(1.08f, 1.04f, frames / 20f);
		// Frames 20 to 80 spin these spheres from -90 to 1080 degrees; before frame 20 t is
		// negative, so they rest at -90.
		sphere11.localRotation = Quaternion.Euler(0f, SmoothLerp(-90f, 1080f, (frames - 20f) / 60f), 0f);
		sphere4.localRotation = Quaternion.Euler(0f, SmoothLerp(-90f, 1080f, (frames - 20f) / 60f), 0f);
		sphere10.localRotation = Quaternion.Euler(0f, SmoothLerp(-90f, 1080f, (frames - 20f) / 60f), 0f);
		sphere5.localRotation = Quaternion.Euler(0f, SmoothLerp(-90f, 1080f, (frames - 20f) / 60f), 0f);
		// Until frame 80 spheres 6 and 9 roll 540 degrees about X. Over the next 20 frames they
		// tilt to -465 and -435, in opposite directions.
		if (frames < 80f)
		{
			sphere6.localRotation = Quaternion.Euler(SmoothLerp(90f, -450f, (frames - 20f) / 60f), 90f, -90f);
			sphere9.localRotation = Quaternion.Euler(SmoothLerp(90f, -450f, (frames - 20f) / 60f), 90f, -90f);
		}
		else
		{
			sphere6.localRotation = Quaternion.Euler(SmoothLerp(-450f, -465f, (frames - 80f) / 20f), 0f, 0f);
			sphere9.localRotation = Quaternion.Euler(SmoothLerp(-450f, -435f, (frames - 80f) / 20f), 0f, 0f);
		}
	}
	public void ActivateBox()
	{
		// The guard makes activation happen once, so later touches neither replay the sound nor
		// reset anything.
		if (!activated)
		{
			activated = true;
			material1.SetColor("_EmissionColor", color);
			material2.SetColor("_EmissionColor", color);
			GetComponent<AudioSource>().Play();
		}
	}

	public override string Save()
	{
		// Produces "True" or "False", which Load reads back with bool.Parse.
		return activated.ToString();
	}

	public override void Load(string saveData)
	{
		if (bool.Parse(saveData))
		{
			activated = true;
			material1.SetColor("_EmissionColor", color);
			material2.SetColor("_EmissionColor", color);
			// 100 is past the last animated frame (80 + 20), so a loaded box appears fully open at
			// once.
			frames = 100f;
		}
	}
}
