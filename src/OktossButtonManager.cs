/*
 * Presses the buttons a Player-tagged collider touches. For each contact, the collider on this
 * object's side is checked for an OktossButton, so one body can hold many button colliders.
 */
using UnityEngine;

public class OktossButtonManager : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.tag == "Player")
        {
            ContactPoint[] contacts = new ContactPoint[collision.contactCount];
            collision.GetContacts(contacts);
            foreach (ContactPoint contact in contacts)
            {
                OktossButton button = contact.thisCollider.GetComponent<OktossButton>();
                if(button != null)
                {
                    button.SetPressed(true);
                }
            }
        }
    }
}
