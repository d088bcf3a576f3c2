/*
 * Passes points five units either side of the object along world x to the LightningMeshGeneration
 * component once at Start.
 */
using UnityEngine;

public class LightningTest : MonoBehaviour 
{
	void Start() 
	{
		GetComponent<LightningMeshGeneration>().set_points(transform.position - 5f * Vector3.right, transform.position + 5f * Vector3.right);
	}
}
