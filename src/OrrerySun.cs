/*
 * Kills the first object tagged Player when it enters a shell 140 to 150.2 units from the world
 * origin, checked each physics step.
 */
using UnityEngine;

public class OrrerySun : MonoBehaviour
{
    /// <summary>
    /// Set only while the player is inside the shell, so the kill runs once per entry.
    /// </summary>
    bool alreadyHit;
    private void FixedUpdate()
    {
        bool preHit = alreadyHit;
        alreadyHit = false;
        GameObject[] playerObj = GameObject.FindGameObjectsWithTag("Player");
        if (playerObj.Length == 0)
        {
            return;
        }
        Vector3 playerPos = playerObj[0].transform.position;

        float dist = playerPos.magnitude;
        if (dist > 150.2f || dist < 140f)
        {
            return;
        }

        // Points below y = 0 and within 9 units of the vertical axis are exempt, which leaves an
        // opening in the shell.
        if (Vector3.ProjectOnPlane(playerPos, Vector3.up).magnitude < 9f && playerPos.y < 0)
        {
            return;
        }

        alreadyHit = true;

        if (!preHit)
        {
            playerObj[0].GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            playerObj[0].GetComponent<Rigidbody>().drag = 70;
            GetComponent<AudioSource>().Play();
            playerObj[0].GetComponent<MarbleControl>().camera.SetLookMode(false);
            playerObj[0].GetComponent<MarbleControl>().Die(false);
        }
    }
}
