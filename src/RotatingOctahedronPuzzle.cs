/*
 * Turns a puzzle in right-angle steps requested through RotateSelf and animates toward the target
 * at 90 degrees per second. Once it faces Euler(-90, 0, 0), it opens bottomDoor and is saved as
 * solved.
 */
using UnityEngine;

public class RotatingOctahedronPuzzle : Saveable
{
    public BottomDoor bottomDoor;
    Quaternion targetRotation;

    AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        targetRotation = transform.localRotation;
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, Time.deltaTime * 90);
        // While the puzzle is within 5 degrees of the solved pose, StartDescending is called on
        // every frame, not just once.
        if (Quaternion.Angle(transform.localRotation, Quaternion.Euler(-90, 0, 0)) < 5)
        {
            bottomDoor.StartDescending();
        }
    }

    public bool RotateSelf(Quaternion rot)
    {
        // Refuses a new turn and returns false until the previous turn is within 10 degrees of
        // done.
        if (Quaternion.Angle(transform.localRotation, targetRotation) > 10)
        {
            return false;
        }
        audioSource.Play();
        targetRotation = rot * targetRotation;
        float xRot = targetRotation.eulerAngles.x;
        float yRot = targetRotation.eulerAngles.y;
        float zRot = targetRotation.eulerAngles.z;
        // Snapping each Euler angle to a multiple of 90 stops rounding drift from building up;
        // 89.7 becomes 90.
        xRot = Mathf.Round(xRot / 90) * 90;
        yRot = Mathf.Round(yRot / 90) * 90;
        zRot = Mathf.Round(zRot / 90) * 90;
        targetRotation = Quaternion.Euler(xRot, yRot, zRot);
        return true;
    }

    public override string Save()
    {
        return (Quaternion.Angle(transform.localRotation, Quaternion.Euler(-90, 0, 0)) < 5).ToString();
    }

    public override void Load(string saveData)
    {
        // A solved save jumps straight to the solved pose with no animation; an unsolved save
        // leaves the start pose.
        if (bool.Parse(saveData)) {
            transform.localRotation = Quaternion.Euler(-90, 0, 0);
            targetRotation = transform.localRotation;
        }
    }
}
