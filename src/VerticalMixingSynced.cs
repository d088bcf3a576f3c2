/*
 * Keeps layered music tracks locked to track 0 by slowing any track that runs ahead. For example,
 * a track 1000 samples ahead gets pitch 0.997. SetVolume sets the volume of a single layer.
 */
using UnityEngine;

public class VerticalMixingSynced : MonoBehaviour
{
    public AudioSource[] musics;

    void Update()
    {
        for (int i = 1; i < musics.Length; i++)
        {
            int dif = musics[i].timeSamples - musics[0].timeSamples;
            musics[i].pitch = 1f - .000003f * dif;
        }
    }

    public void SetVolume(int i, float volume)
    {
        musics[i].volume = volume;
    }
}
