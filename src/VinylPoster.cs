/*
 * Unrolls a poster by sliding a bar down. t moves at one per second toward 1 after Activate and
 * toward 0 otherwise, clamped to that range. Saves whether it was activated, and loading that
 * state starts it fully open.
 */
using UnityEngine;

public class VinylPoster : Saveable
{
    public Transform bar;
    public Transform poster;
    public Renderer posterR;

    int dir = -1;
    float t = 0;

    void Update()
    {
        t += dir * Time.deltaTime;
        if(t >= 1)
        {
            t = 1;
        }
        if(t <= 0)
        {
            t = 0;
        }
        // Length runs from 1 to 6. The texture tiling follows the length, reaching magnitude 1 at
        // full length, so the image keeps its scale as more of it shows.
        float dis = 1 + 5 * t;
        bar.localPosition = new Vector3(0, -dis, 0);
        poster.localPosition = new Vector3(0, -dis / 2, -0.1f);
        poster.localScale = new Vector3(4, dis, 1);
        posterR.material.SetVector("_MainTex_ST", new Vector4(-1, -dis / 6, 0, 0));
        posterR.material.SetVector("_DetailAlbedoMap_ST", new Vector4(-1, -dis / 6, 0, 0));
    }

    public void Activate()
    {
        dir = 1;
    }

    public override string Save()
    {
        return (dir > 0).ToString();
    }
    public override void Load(string saveData)
    {
        if(bool.Parse(saveData))
        {
            dir = 1;
            t = 1;
        }
    }
}
