/*
 * Opens a two-leaf door once a collider carrying a CoreInventory with at least coreRequirement
 * cores enters its trigger. The leaves slide 1.95 units apart over 0.25 s and never close again.
 */
using UnityEngine;

public class HallBlockDoor : MonoBehaviour
{
    public int coreRequirement;

    public Transform leftDoor;
    public Transform rightDoor;

    private float t;
    private bool open;

    void Update()
    {
        if (open)
        {
            t += Time.deltaTime * 4;
            t = Mathf.Clamp01(t);
            leftDoor.localPosition = Vector3.right * 1.95f * t;
            rightDoor.localPosition = -Vector3.right * 1.95f * t;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        CoreInventory ci = other.GetComponent<CoreInventory>();
        if (ci == null) return;
        if (ci.GetCoreCount() >= coreRequirement)
        {
            open = true;
        }
    }
}
