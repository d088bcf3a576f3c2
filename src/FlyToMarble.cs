/*
 * Each frame moves this object at 20 units per second, steering its first child toward the first
 * Player-tagged object, and does nothing if there is none.
 */
using UnityEngine;

public class FlyToMarble : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        GameObject[] marbles = GameObject.FindGameObjectsWithTag("Player");
        if( marbles.Length == 0 ) { return; }
        Vector3 dir = marbles[0].transform.position - transform.GetChild(0).position;
        transform.Translate(dir.normalized * Time.deltaTime * 20, Space.World);
    }
}
