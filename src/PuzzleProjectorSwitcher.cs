/*
 * Until Activate is called, swaps the positions and rotations of the easy and hard transforms
 * whenever the marble is nearer hard, so easy always ends up at the spot closer to the marble.
 */
using UnityEngine;

public class PuzzleProjectorSwitcher : MonoBehaviour
{

    public Transform easy, hard;

    bool activated = false;
    
    // Update is called once per frame
    void Update()
    {
        if(activated) return;
        MarbleControl marble = FindObjectOfType<MarbleControl>();
        if(marble == null) return;

        float dist1 = Vector3.Distance(marble.transform.position, easy.position);
        if(Vector3.Distance(marble.transform.position, hard.position) < dist1) {
            (easy.position, hard.position) = (hard.position, easy.position);

            (easy.rotation, hard.rotation) = (hard.rotation, easy.rotation);
        } 
    }
    
    public void Activate() {
        activated = true;
    }
}
