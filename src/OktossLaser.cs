/*
 * While its renderer is shown, casts 20 units along local up: a Player hit explodes, and any other
 * hit sets the y scale to the hit distance.
 */
using UnityEngine;

public class OktossLaser : MonoBehaviour
{
    //Extend forwards up to 20 m, and explode the player on contact
    private void Update()
    {
        if (GetComponent<Renderer>().enabled && Physics.Raycast(transform.position, transform.up, out RaycastHit hit, 20))
        {
            if (hit.collider.tag == "Player")
            {
                hit.collider.GetComponent<MarbleControl>().Explode(false);
            }
            else
            {
                // With no hit, the scale keeps its last length.
                transform.localScale = new Vector3(1, Vector3.Distance(transform.position, hit.point), 1);
            }
        }
    }
}
