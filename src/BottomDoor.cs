/*
 * Lowers a door once StartDescending is called, moving its local Y toward targetY at 3 units per
 * second; the descending flag is saved as text, and loading true snaps the door to targetY.
 */
using UnityEngine;

public class BottomDoor : Saveable
{
    public float targetY;

    private bool descending;

    private void Update()
    {
        if (descending)
        {
            float y = transform.localPosition.y;
            y = Mathf.MoveTowards(y, targetY, Time.deltaTime * 3.0f);
            // Multiplying Vector3.up by y also sets local X and Z to zero.
            transform.localPosition = Vector3.up * y;
        }
    }

    public void StartDescending()
    {
        // The sound plays only on the first call.
        if (!descending)
        {
            GetComponent<AudioSource>().Play();
        }
        descending = true;
    }

    public override string Save()
    {
        return descending.ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            descending = true;
            transform.localPosition = Vector3.up * targetY;
        }
    }
}
