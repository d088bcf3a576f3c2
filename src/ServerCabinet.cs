/*
 * While a MarbleControl object stays in contact, it heats the marble by 0.5 on each contact
 * callback.
 */
using UnityEngine;

public class ServerCabinet : MonoBehaviour
{
    void OnCollisionStay(Collision collision)
    {
        if(collision.collider.GetComponent<MarbleControl>() != null)
        {
            MarbleTemperature.Heat(0.5f);
        }
    }
}
