using UnityEngine;

//Cybur's battle music on this object's AudioSource, faded in and out as a whole; it stops once faded out
public class CyburMusicStuff : MusicInterface
{
    private float globalFade = 1.0f;
    private float globalFadeSpeed;

    private void Update()
    {
        AudioSource song = GetComponent<AudioSource>();
        globalFade = Mathf.Clamp01(globalFade + Time.deltaTime * globalFadeSpeed);
        song.volume = Mathf.Sqrt(globalFade);
        if (globalFade <= 0f && song.isPlaying)
        {
            song.Stop();
        }
    }

    public override void GlobalFadeIn()
    {
        globalFadeSpeed = 1;
        AudioSource song = GetComponent<AudioSource>();
        if (!song.isPlaying)
        {
            song.Play();
        }
    }

    public override void GlobalFadeOut()
    {
        globalFadeSpeed = -1;
    }
}
