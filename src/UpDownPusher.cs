/*
 * Moves a rigidbody up and down on a 3-second cycle: it rises 4 units above startY, falls back,
 * then rests. phase offsets where the cycle starts, and the sound plays only during the first
 * third of the cycle.
 */
using UnityEngine;

public class UpDownPusher : MonoBehaviour
{
    private float t;
    public float phase;

    public float startY;

    private void Start()
    {
        t = phase;
    }

    private Vector3 GetLocalPosition(float t) 
    {
        // Rise and fall each take 1/6 of the cycle, which is 0.5 seconds; at t 0.25 the height is
        // startY + 4 - 4*0.5 = startY + 2.
        if(t < (1f/(5f * 1.2f)) )
        {
            //up
            return new Vector3(0, startY + 4 * (t / (1f/(5f * 1.2f))), 0);
        }
        else if(t < (2f/(5f * 1.2f)) )
        {
            //down
            return new Vector3(0, startY + 4 - 4 * ((t - (1f/(5f * 1.2f))) / (1f/(5f * 1.2f))), 0);
        }
        else
        {
            return new Vector3(0, startY, 0);
        }
    }

    private void Update()
    {
        t += Time.deltaTime / 3f;
        if(t >= 1)
        {
            t -= 1;
        }

        // Local positions are converted through the parent, so this object needs a parent as well
        // as a Rigidbody.
        GetComponent<Rigidbody>().MovePosition(transform.parent.TransformPoint(GetLocalPosition(t)));

        GetComponent<AudioSource>().volume = t < 0.3333f ? 1 : 0;
    }
}
