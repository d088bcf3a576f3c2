/*
 * Handles collisions on a scout's body. Player or MarbleBlast contact destroys the scout. A
 * MarbleBullet alerts the network at the contact point with isPlayer false, because the tag there
 * can only be MarbleBullet, so only scouts react.
 */
using UnityEngine;

public class ScoutBody : MonoBehaviour
{
    public Scout scout;
    void OnCollisionEnter(Collision collision)
    {
        string tag = collision.collider.tag;
        if (tag == "MarbleBlast" || tag == "Player")
        {
            scout.GetHit();
        }
        else if(tag == "MarbleBullet")
        {
            ScoutNetwork.NotifyAllScouts(collision.GetContact(0).point, tag == "Player");
        }
    }
}
