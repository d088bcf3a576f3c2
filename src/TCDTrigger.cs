/*
 * Swings two doors open when the player enters: the left door's y angle goes to +45 and the right
 * door's to -45 over one second. The opened state is saved.
 */
using UnityEngine;

public class TCDTrigger : Saveable
{
    public Transform left;
    public Transform right;

    bool activated;
    float t;
    void Update()
    {
        if(activated)
        {
            // Advances 45 degrees per second and clamps at 45, so the swing takes one second.
            t += Time.deltaTime * 45;
            if (t >= 45)
            {
                t = 45;
            }
        }
        left.transform.localRotation = Quaternion.Euler(-90, t, 0);
        right.transform.localRotation = Quaternion.Euler(-90, -t, 0);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // The sound plays only on the first entry.
            if(!activated)
            {
                GetComponent<AudioSource>().Play();
            }
            activated = true;
        }
    }

    public override string Save()
    {
        return activated.ToString();
    }

    public override void Load(string saveData)
    {
        // Restores the open pose at once, without replaying the swing or the sound.
        if(bool.Parse(saveData)){
            activated = true;
            t = 45;
            left.transform.localRotation = Quaternion.Euler(-90, t, 0);
            right.transform.localRotation = Quaternion.Euler(-90, -t, 0);
        }
    }
}
