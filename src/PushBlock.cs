/*
 * A block the marble pushes in one of four directions. A marble collision picks the direction and
 * reports it to the system, and MoveInDirection slides the block 2 units over 0.5 s. t is -1 while
 * idle. The saved state is the target position and the transitioned flag.
 */
using UnityEngine;

public class PushBlock : Saveable
{
    public PushBlockSystem system;

    private float t = -1;
    private Vector3 startPos;
    private Vector3 endPos;

    private bool transitioned;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<MarbleControl>() != null)
        {
            // This vector points from the contact to the block's centre in parent space. The
            // cardinal direction with the largest dot product wins, and ties go to the earlier of
            // forward, right, back, left.
            Vector3 relativePosition = transform.parent.InverseTransformDirection(transform.position - collision.contacts[0].point);
            Vector3[] vectors = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };

            Vector3 hitVector = Vector3.forward;

            float hitAngle = -10;
            foreach (Vector3 v in vectors)
            {
                if (Vector3.Dot(v, relativePosition) > hitAngle)
                {
                    hitAngle = Vector3.Dot(v, relativePosition);
                    hitVector = v;
                }
            }

            system.NotifyHit(this, hitVector);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (t < -0.5f)
        {
            return;
        }

        t += Time.deltaTime;
        float theMagicT = Mathf.Clamp(t, 0, 0.5f);

        // 4(t - t²) over t in [0, 0.5] eases out: 0 at 0, 0.75 at 0.25, and 1 at 0.5 with zero
        // slope.
        float lerpT = 4 * (theMagicT - theMagicT * theMagicT);

        transform.localPosition = Vector3.Lerp(startPos, endPos, lerpT);

        // The position was already set at lerpT = 1 this frame, so the block ends exactly on
        // endPos before going idle.
        if (t > 0.5f)
        {
            t = -1;
        }
    }

    public bool IsMoving()
    {
        return t >= -0.5f;
    }

    /// <summary>
    /// While idle, start and end are both the current position.
    /// </summary>
    public Vector3 GetStartPos()
    {
        if (IsMoving())
        {
            return startPos;
        }
        return transform.localPosition;
    }

    public Vector3 GetEndPos()
    {
        if (IsMoving())
        {
            return endPos;
        }
        return transform.localPosition;
    }

    public void MoveInDirection(Vector3 dir)
    {
        startPos = transform.localPosition;
        endPos = dir * 2 + startPos;

        t = 0;

        GetComponent<AudioSource>().Play();
    }

    public void Transition()
    {
        transitioned = !transitioned;
    }

    /// <summary>
    /// Saves the destination, so a save made during a move stores where the block will stop.
    /// </summary>
    public override string Save()
    {
        return (GetEndPos().x.ToString() + " " + GetEndPos().y.ToString() + " " + GetEndPos().z.ToString() + " "
            + transitioned.ToString());
    }

    public override void Load(string saveData)
    {
        string[] vals = saveData.Split(' ');

        // A saved transitioned flag is handed to the system before the position is restored.
        if (bool.Parse(vals[3]))
        {
            system.TransitionBlock(this);
        }

        transform.localPosition = new Vector3(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]));
    }
}
