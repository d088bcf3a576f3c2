/*
 * Feeds the music's sample position, divided by a fixed constant, into the sky dome's _Timer.
 * While the music is not playing it sends -10 instead.
 */
using UnityEngine;

public class SkyDomeMusicSync : MonoBehaviour {

    public AudioSource music;
    public Renderer skydome;
    void Update () {
        float f = music.timeSamples / 6963.1577f;
        if(!music.isPlaying)
        {
            f = -10;
        }
        skydome.material.SetFloat("_Timer", f);
    }
}
