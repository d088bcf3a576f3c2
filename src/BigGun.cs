/*
 * While notified, the gun lights its spotlight, turns toward the given point at 360° per second
 * and fires bullets. Unnotify stops this, and Update then resets the timer.
 */
using UnityEngine;

public class BigGun : MonoBehaviour
{
    public Light spotlight;
    public GameObject bulletPrefab;

    private bool isNotified;
    private float notifyTimer;
    private Vector3 notifyPosition;

    void Start()
    {
        isNotified = false;
    }

    void Update()
    {
        spotlight.enabled = isNotified;
        if(isNotified)
        {
            var targetRotation = Quaternion.LookRotation(notifyPosition - transform.position, Vector3.up);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * 360f);
            notifyTimer += Time.deltaTime;
            // Subtracting only 0.25 puts the first shot after 1 s and each later shot 0.25 s
            // apart.
            if (notifyTimer > 1f)
            {
                notifyTimer -= 0.25f;

                GetComponent<AudioSource>().Play();

                GameObject newBullet = Instantiate(bulletPrefab);
                newBullet.transform.position = transform.position;
                newBullet.transform.rotation = Quaternion.LookRotation(transform.forward);
                // Bullets leave along the gun's forward axis at 50 units per second.
                newBullet.GetComponent<Rigidbody>().velocity = transform.forward * 50f;
            }
        }
        else
        {
            notifyTimer = 0f;
        }
    }

    public void Notify(Vector3 position)
    {
        isNotified = true;
        notifyPosition = position;
    }

    public void Unnotify()
    {
        isNotified = false;
    }
}
