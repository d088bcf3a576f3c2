/*
 * Plays the boss music only while the battle runs, with pitch taken from GetSpeed. Past fixed
 * sample positions it restarts while on track, otherwise it jumps back.
 */
using UnityEngine;

public class QuaverMusic : MonoBehaviour
{
	public Quaver quaver;
	AudioSource music;
	
	void Start()
	{
		this.music = this.GetComponent<AudioSource>();
	}
	
	void Update()
	{
		if (quaver.HasBegun())
		{
			if (!music.isPlaying)
				music.Play();
		}
		else
		{
			if (music.isPlaying)
				music.Stop();
		}
		
		if (quaver.HasBegun())
		{
			this.music.pitch = quaver.GetSpeed();
			
			if (music.timeSamples > 1940400 && quaver.IsOnTrack())
				music.timeSamples = 0;
			else if (music.timeSamples > 3528000)
				music.timeSamples -= 1411200;
		}
	}
}
