/*
 * Feeds the portal material two values each frame: the marble position in the portal's local space
 * and an animated radius. Animate sets the radius to 2, after which it shrinks at 2 per second
 * down to -0.5.
 */
using UnityEngine;

public class PortalShaderInput : MonoBehaviour
{
    float t = -0.5f;
    Vector3 playerPosition;

    // Update is called once per frame
    void Update()
    {
        // From 2 the radius takes 1.25 s to reach its resting value of -0.5.
        t -= Time.deltaTime * 2f;
        if(t < -0.5f)
        {
            t = -0.5f;
        }

        if (transform.GetComponent<PortalTrigger>().IsTransporting())
        {
            // During transport, x and y ease toward the portal's center while z falls steadily at
            // 1 unit per second.
            float oldz = playerPosition.z - Time.deltaTime;
            playerPosition = Vector3.Lerp(playerPosition, Vector3.zero, 3f * Time.deltaTime);
            playerPosition.z = oldz;
        }
        else
        {
            // Only the first object tagged Player is tracked.
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

            if (players.Length != 0)
            {
                playerPosition = transform.InverseTransformPoint(players[0].transform.position);
            }
            else
            {
                // With no player present, a far-away position is sent instead.
                playerPosition = new Vector3(999999f, 999999f, 999999f);
            }
        }

        transform.GetComponent<Renderer>().material.SetVector("_MarblePosition", playerPosition);
        transform.GetComponent<Renderer>().material.SetFloat("_PortalRadius", t);
    }

    public void Animate()
    {
        t = 2f;
    }
}
