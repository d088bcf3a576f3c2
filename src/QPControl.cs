/*
 * Rotates this object about its local Z toward targetRotation and copies the current Z angle onto
 * qpTorus each frame. AddTarget shifts the target by a number of degrees only once the previous
 * turn is within 1 degree of finished. The target is saved, and loading snaps the rotation to it.
 */
using UnityEngine;

public class QPControl : Saveable
{
    private float targetRotation;
    public Transform qpTorus;

    private void Start()
    {
        targetRotation = transform.localRotation.eulerAngles.z;
    }

    private void Update()
    {
        qpTorus.localRotation = Quaternion.Euler(-90.0f, 0.0f, transform.localRotation.eulerAngles.z);

        // While time is stopped only the torus is synced.
        if (Time.deltaTime == 0.0f)
        {
            return;
        }

        if (transform.localRotation.eulerAngles.z != targetRotation)
        {
            float dist = Mathf.DeltaAngle(transform.localRotation.eulerAngles.z, targetRotation);
            // A fraction of 30*dt/|dist| turns about 30 degrees per second: 90 degrees left at dt
            // 0.02 moves 0.6/90 of the gap.
            float newZ = Mathf.LerpAngle(transform.localRotation.eulerAngles.z, targetRotation, Time.deltaTime * 30.0f / Mathf.Abs(dist));

            transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, newZ);
        }
    }

    public void AddTarget(float degrees)
    {
        if (Mathf.Abs(Mathf.DeltaAngle(transform.localRotation.eulerAngles.z, targetRotation)) > 1.0f)
        {
            return;
        }
        targetRotation += degrees;
        qpTorus.GetComponent<AudioSource>().Play();
    }

    public override string Save()
    {
        return targetRotation.ToString();
    }

    public override void Load(string saveData)
    {
        targetRotation = float.Parse(saveData);
        transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, targetRotation);
    }
}
