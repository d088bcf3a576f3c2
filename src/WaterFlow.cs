/*
 * Scrolls the water texture's V offset down by 0.1 per second; when a Player-tagged object enters
 * as a trigger or collision, it spawns a splash on the water plane and plays a sound.
 */
using UnityEngine;

public class WaterFlow : MonoBehaviour
{
    public GameObject splashPrefab;

    private new Renderer renderer;

    private void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        if (renderer != null && renderer.material.HasProperty("_MainTex"))
        {
            // Reading renderer.material gives this object its own material instance, so the scroll
            // changes no other object that shares the material.
            renderer.material.mainTextureOffset = new Vector2(GetComponent<Renderer>().material.mainTextureOffset.x,
                GetComponent<Renderer>().material.mainTextureOffset.y - Time.deltaTime / 10);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Splashing, sloshing, swooshing

        if (other.tag != "Player")
        {
            return;
        }

        GameObject splash = Instantiate(splashPrefab);

        Vector3 centerPos = transform.position;
        Vector3 playerPos = other.transform.position;

        Vector3 myNormal = transform.up;

        // The splash takes the player's position off the up axis plus the center's position along
        // it, placing it on the water's plane under or over the player.
        splash.transform.position = Vector3.ProjectOnPlane(playerPos, myNormal) + Vector3.Project(centerPos, myNormal);

        // The splash is turned only about the vertical axis so that it faces the camera.
        splash.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(Camera.main.transform.position - splash.transform.position, Vector3.up));

        GetComponent<AudioSource>().Play();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Solid collisions use the same splash logic with the collider that was hit.
        OnTriggerEnter(collision.collider);
    }
}
