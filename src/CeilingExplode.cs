/*
 * Spawns a grid of ceiling tiles at start. Explode raises the callback at once, and two seconds
 * later it hands the tiles to physics so they fall and shrink. Only the exploded flag is saved. A
 * ceiling loaded as exploded spawns no tiles, so Load has to run before Start for that to hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CeilingExplode : Saveable {

    public GameObject tilePrefab;
    public int repeatX = 5;
    public int repeatZ = 5;
    /// <summary>
    /// Filled in Start and walked by RealExplode to release each tile.
    /// </summary>
    List<GameObject> objs;

    bool exploded;

    public UnityEvent callback;

    void Start()
    {
        if(exploded)
        {
            return;
        }
        objs = new List<GameObject>();
        GameObject parent = new GameObject("Ceiling Tiles");
        // Indices run from -repeat to +repeat inclusive, so the defaults give 11 by 11 = 121
        // tiles, spaced 2 units apart.
        for(int i = -repeatX; i <= repeatX; i++)
        {
            for(int j = -repeatZ; j <= repeatZ; j++)
            {
                // Each tile gets a random offset of up to ±0.1 per axis and a tilt of up to ±2
                // degrees per axis, so the grid looks uneven.
                float velMag = 0.1f;
                float xVel = Random.value * velMag * 2 - velMag;
                float yVel = Random.value * velMag * 2 - velMag;
                float zVel = Random.value * velMag * 2 - velMag;
                float angleVel = 2;
                float xAngleVel = Random.value * angleVel * 2 - angleVel;
                float yAngleVel = Random.value * angleVel * 2 - angleVel;
                float zAngleVel = Random.value * angleVel * 2 - angleVel;
                var inst = Instantiate(tilePrefab, transform.position + 2 * new Vector3(i,0,j) + new Vector3(xVel, yVel, zVel), Quaternion.Euler(xAngleVel, yAngleVel, zAngleVel) * transform.rotation);
                objs.Add(inst);
                inst.transform.SetParent(parent.transform);
            }
        }
    }

    public void Explode()
    {
        if(exploded)
        {
            return;
        }
        exploded = true;
        callback.Invoke();
        // The tiles are released two seconds later through a name-based Invoke of RealExplode.
        Invoke("RealExplode", 2);
    }

    void RealExplode()
    {
        foreach (var o in objs)
        {
            // Clearing isKinematic lets each tile fall. Each tile prefab needs a Rigidbody and a
            // ShrinkDestroy.
            o.GetComponent<Rigidbody>().isKinematic = false;
            o.GetComponent<ShrinkDestroy>().SetScaleTimer(4);
        }
        GetComponent<AudioSource>().Play();
    }

    public override string Save()
    {
        return exploded.ToString();
    }
    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            exploded = true;
        }
    }
}
