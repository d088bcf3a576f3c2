/*
 * Raises the arm while the cart is parked at the far end of the track from this button. A hit
 * while the arm is up calls HammerTime on the opposite rail ends. rotT moves at one unit per
 * second, using the direction chosen in the previous frame.
 */
using UnityEngine;

public class MinecartCallButton : MonoBehaviour
{
    public Transform arm;
    public Minecart minecart;
    public RailEnd[] oppositeEnds;
    public bool isBeginning;
    private float rotT;
    private float rotDir;

    void Update()
    {
        rotT += rotDir * Time.deltaTime;
        if (rotT > 1.0f)
        {
            rotT = 1.0f;
        }
        else if (rotT < 0.0f)
        {
            rotT = 0.0f;
        }

        rotDir = -1.0f;
        if (!isBeginning && minecart.GetPercentage() < 1.0e-4f)
        {
            rotDir = 1.0f;
        }
        if (isBeginning && minecart.GetPercentage() > 0.9999f)
        {
            rotDir = 1.0f;
        }

        // The smoothstep 3t²-2t³ eases the arm from 90 degrees to -90 degrees.
        float rotPerc = -2.0f * rotT * rotT * rotT + 3.0f * rotT * rotT;
        float angle = 90.0f - 180.0f * rotPerc;
        arm.localRotation = Quaternion.Euler(angle, 90.0f, -90.0f);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hits are ignored until the arm is at least 10% raised.
        if (rotT < 0.1f) { return; }

        foreach (RailEnd e in oppositeEnds)
        {
            e.HammerTime();
        }
    }
}
