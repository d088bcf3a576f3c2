/*
 * Builds a looping tread belt of 74 prefab tiles at start and poses each tile along a fixed path
 * every frame. The path index covers a 3-step half turn, a 34-tile straight run toward -z, another
 * 3-step half turn, and a straight run back. Speed eases toward a target at 4 units per second
 * each second. The fraction t moves the belt between whole steps; each time t passes 1, the last
 * tread is recycled to the front and cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreddorTreadmill : MonoBehaviour 
{
    /// <summary>
    /// The straight runs span 2 * 17 = 34 tiles, and NumTiles gives 17*4+6 = 74.
    /// </summary>
    private int numTilesHalf = 17;

    public GameObject treadPrefab;
    public GameObject blockPrefab;

    public AudioSource music;

    private bool isUsingBlocks = false;
    private int blockIndex = 0;

    //
    // TRACK LAYOUT:
    //
    // - Runs, make it twice as much so it actually has room to move
    // - Half Turn (180) clockwise, in 60 degree segments             ^
    // - Runs, make it twice as much so it actually has room to move  | < to invert (for export)
    // - Half Turn (180) counter clockwise, in 60 degree segments

    private List<Transform> treads;
    private float t;

    private float speed, targetSpeed;

    //1 tile per second speed


    private Vector3 GetPos(float tile)
    {
        // Tiles are 2 units apart along world z, measured from this object's position.
        return transform.position + Vector3.forward * tile * 2;
    }
    private Quaternion GetRot(float turns)
    {
        // Each turn step is 60 degrees about x, so 3 steps make the half turn; -90 is the
        // straight-run orientation.
        return Quaternion.Euler(-90 + 60 * turns, 0, 0);
    }

    private Transform MakeTread(float tile, float turns)
    {
        Vector3 pos = GetPos(tile);
        Quaternion rot = GetRot(turns);

        
        return GameObject.Instantiate(treadPrefab, pos, rot, transform).transform;
    }

    private int NumTiles()
    {
        return numTilesHalf * 4 + 6;
    }

    /// <summary>
    /// Indices 0 to 3 stay at tile 17 while turning; 3 to 37 run from 17 down to -17; 37 to 40 stay
    /// at -17; 40 to 74 run back up to 17. Index 74 gives the same pose as index 0, so the belt
    /// closes.
    /// </summary>
    private float GetTile(float index)
    {
        if(index <= 3)
        {
            return numTilesHalf;
        }
        else if(index <= 3 + numTilesHalf * 2)
        {
            return numTilesHalf - (index - 3);
        }
        else if(index <= 6 + numTilesHalf * 2)
        {
            return -numTilesHalf;
            
        }
        else
        {
            return -numTilesHalf + (index - 6 - numTilesHalf * 2);
        }
    }

    private float GetTurns(float index)
    {
        // Turns go 3 to 0 over the first half turn, stay 0 on the -z run, go 0 to -3 over the
        // second half turn, and stay 3 on the return. -3 and 3 both give a 90 degree rotation.
        if(index <= 3)
        {
            return 3 - index;
        }
        else if(index <= 3 + numTilesHalf * 2)
        {
            return 0;
        }
        else if(index <= 6 + numTilesHalf * 2)
        {
            return -(index - 3 - numTilesHalf * 2);
        }
        else
        {
            return 3;
        }
    }

    private void Start()
    {
        treads = new List<Transform>();
        for(int i = 0; i < NumTiles(); i++)
        {
            treads.Add(MakeTread(GetTile(i), GetTurns(i)));
        }
    }

    private void Update() 
    {
        speed = Mathf.MoveTowards(speed, targetSpeed, Time.deltaTime * 4);
        t += Time.deltaTime * speed;

        // Music plays at normal pitch at speed 2 and the belt's own AudioSource at speed 5; that
        // AudioSource must be on this object.
        music.pitch = speed / 2f;
        GetComponent<AudioSource>().pitch = speed / 5f;

        // The tread at index 73 has reached pose 74, which equals pose 0, so moving it to the
        // front keeps every tread where it is.
        if(t >= 1)
        {
            t -= 1;

            //bring from back
            treads.Insert(0, treads[treads.Count - 1]);
            treads.RemoveAt(treads.Count - 1);

            //reset
            foreach(Transform child in treads[0])
            {
                Destroy(child.gameObject);
            }

            if(isUsingBlocks)
            {
                // Counts recycled treads only while blocks are on. Every fourth one gets a block
                // at local x -4, -2, 0, 2 or 4, since Random.Range with ints excludes 3.
                blockIndex++;
                if(blockIndex == 4)
                {
                    blockIndex = 0;
                    //obstacle on the new one too
                    GameObject block = GameObject.Instantiate(blockPrefab, treads[0]);
                    block.transform.localRotation = Quaternion.identity;
                    block.transform.localPosition = Vector3.forward * 2 + Vector3.right * Random.Range(-2, 3) * 2;
                }  
            }
        }

        for(int i = 0; i < NumTiles(); i++)
        {
            //apply from front to back
            
            Rigidbody rb = treads[i].GetComponent<Rigidbody>();
            // Moves each tread's Rigidbody through physics instead of setting its transform; every
            // tread prefab needs a Rigidbody.
            rb.MovePosition(GetPos(GetTile(i + t)));
            rb.MoveRotation(GetRot(GetTurns(i + t)));
        }
    }

    public void SetTargetSpeed(float speed)
    {
        targetSpeed = speed;
    }

    public void SetUsingBlocks(bool blocks)
    {
        isUsingBlocks = blocks;
    }

    public void GetRidOfBlocks()
    {
        // Destroys the children of every tread, which removes all spawned blocks.
        foreach(Transform tread in treads)
        {
            foreach(Transform child in tread)
            {
                Destroy(child.gameObject);
            }
        }
    }

    
}
