using System.Collections.Generic;
using UnityEngine;

//One light of the lights-out face Cybur builds: the marble hitting it switches it and its neighbours, then its
//manager checks whether every light is off
public class ForestPuzzleTile : MonoBehaviour
{
    public FPTManager manager;
    public bool switched;
    public Material offMaterial;
    public Material onMaterial;
    public List<ForestPuzzleTile> adjacent = new List<ForestPuzzleTile>();

    private void Start()
    {
        manager.AddFPT(this);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<MarbleControl>() == null)
        {
            return;
        }
        SwitchMeNoCheck();
        manager.CheckFPTs();
    }

    public void SwitchMeNoCheck()
    {
        Switch();
        foreach (ForestPuzzleTile tile in adjacent)
        {
            tile.Switch();
        }
    }

    private void Switch()
    {
        switched = !switched;
        GetComponent<Renderer>().material = switched ? onMaterial : offMaterial;
    }
}
