/*
 * Slides two door halves to ±targetX at 20 units per second; SetOpen chooses 4 for open and 0 for
 * closed.
 */
using UnityEngine;

public class BigDoor : MonoBehaviour
{
    public Transform posSide, negSide;

    private float targetX;

    void Start()
    {
        // Starting at 4 makes the door open at scene start.
        targetX = 4f;
    }

    void Update()
    {
        Vector3 pos = posSide.transform.localPosition;
        pos.x = Mathf.MoveTowards(pos.x, targetX, 20f * Time.deltaTime);
        posSide.transform.localPosition = pos;

        pos = negSide.transform.localPosition;
        pos.x = Mathf.MoveTowards(pos.x, -targetX, 20f * Time.deltaTime);
        negSide.transform.localPosition = pos;
    }

    public void SetOpen(bool open)
    {
        // The value 2 splits the two targets, so the sound plays only when the state changes.
        if((open && targetX < 2) || (!open && targetX >= 2))
            GetComponent<AudioSource>().Play(); 

        if(open)
            targetX = 4f;
        else
            targetX = 0f;
    }
}
