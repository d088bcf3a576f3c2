/*
 * On any collision, tells the linked cover which renderer was hit so it can cycle that step.
 */
using UnityEngine;

public class QuantumCoverButton : MonoBehaviour {

    public QuantumCover cover;
    void OnCollisionEnter(Collision collision)
	{
        cover.ButtonClick(GetComponent<Renderer>());
    }
}
