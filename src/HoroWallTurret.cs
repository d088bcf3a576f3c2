/*
 * A wall turret that swivels in the plane across its forward axis to track the marble, pitches its
 * gun toward it up to 80 degrees, and fires bullets while a ray from the muzzle keeps seeing the
 * marble. Die switches it to a drooping dead state and awards an ion, and the dead flag is what
 * gets saved. Swivel speed sets the pitch and volume of its AudioSource.
 */
using UnityEngine;

public class HoroWallTurret : Saveable
{
    public Transform swivel;
    public Transform gun;
    public GameObject bulletPrefab;

    private float shootTimer;
    private bool dead;

    private Vector3 lastPt;

    public AudioSource gunSource;
    public AudioClip deadClip;

    private void Start()
    {

    }

    private void Update()
    {
        if (dead)
        {
            // When dead, the last aim point sinks one unit per second, so the swivel and gun sag
            // toward it instead of tracking.
            lastPt -= Vector3.up * Time.deltaTime * 1;
            Vector3 horLastPt = Vector3.ProjectOnPlane(lastPt, -transform.forward);
            Quaternion lastRot = swivel.rotation;
            swivel.rotation = Quaternion.LookRotation(horLastPt, swivel.up);

            SwivelAudio(Quaternion.Angle(lastRot, swivel.rotation));

            float angDiffLast = Vector3.Angle(lastPt, swivel.up);

            // Gun pitch is the angle between the target and swivel.up, capped at 80 degrees.
            gun.localEulerAngles = new Vector3(Mathf.Min(angDiffLast, 80), 0, 0);

            return;
        }

        // The marble is looked up every frame; if it is missing or disabled, the turret holds
        // still.
        MarbleControl marble = FindObjectOfType<MarbleControl>();

        if (marble == null) return;
        if (!marble.enabled) return;

        Vector3 diff = marble.transform.position - gun.position;

        lastPt = diff;

        Vector3 horDiff = Vector3.ProjectOnPlane(diff, -transform.forward);
        var lr = swivel.rotation;

        swivel.rotation = Quaternion.LookRotation(horDiff, swivel.up);

        SwivelAudio(Quaternion.Angle(lr, swivel.rotation));

        float angDiff = Vector3.Angle(diff, swivel.up);

        gun.localEulerAngles = new Vector3(Mathf.Min(angDiff, 80), 0, 0);

        // shooting

        if (Physics.Raycast(gun.position + gun.up * 1, gun.up, out RaycastHit hit, 50, -1 ^ 512))
        {
            // The ray starts one unit out along gun.up and reaches 50 units; the timer grows only
            // while the first thing hit is the marble, and any other result resets it.
            if (hit.collider.GetComponent<MarbleControl>() == marble)
            {
                shootTimer += Time.deltaTime;
                if (shootTimer >= 3)
                {
                    // The first shot needs 3 seconds of unbroken sight; resetting to 2.95 then
                    // allows another shot after each further 0.05 seconds while sight holds.
                    shootTimer = 2.95f;

                    gunSource.Play();

                    GameObject b = Instantiate(bulletPrefab);

                    b.transform.position = gun.position + gun.up * 1;
                    b.transform.rotation = Quaternion.LookRotation(gun.up);

                    b.GetComponent<Rigidbody>().velocity = gun.up * 30;
                }
            }
            else
            {
                shootTimer = 0;
            }
        }
        else
        {
            shootTimer = 0;
        }
    }

    public void Die()
    {
        // The guard makes the death clip and the ion award happen once.
        if (dead) return;

        gunSource.PlayOneShot(deadClip);

        dead = true;
        GetComponent<GivesIon>().GiveIon(gun.position);
    }

    private void SwivelAudio(float angDiff)
    {
        // A zero frame time would divide by zero, so the audio is left unchanged.
        if (Time.deltaTime == 0) return;

        // This value is the swivel speed in degrees per second; for example, 2 degrees in a 0.02 s
        // frame gives 100, which clamps the volume to 1 and sets the pitch to 25.
        float value = angDiff / Time.deltaTime;

        AudioSource source = GetComponent<AudioSource>();

        source.volume = Mathf.Clamp01(value / 10);
        source.pitch = value / 4;
    }

    public override string Save()
    {
        return dead.ToString();
    }

    public override void Load(string saveData)
    {
        if (bool.Parse(saveData))
        {
            // A loaded dead turret uses the silent ion call, so no sound plays on restore.
            GetComponent<GivesIon>().GiveIonSilent();

            dead = true;
        }
    }
}
