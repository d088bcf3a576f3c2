/*
 * Reports collisions by objects tagged Player to the controller, passing their rigidbody position,
 * and plays this tile's sound.
 */
using UnityEngine;

public class MinesweeperTile : MonoBehaviour
{
    public Minesweeper controller;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.tag == "Player")
        {
            controller.HitTile(this, collision.collider.attachedRigidbody.position);
            GetComponent<AudioSource>().Play();
        }
    }
}
