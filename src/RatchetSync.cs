/*
 * Turns a ratchet wheel from a pawl hub with 15° teeth: negative hub motion carries the wheel once
 * a pawl catches, and positive motion lets the pawls slide over the teeth and click.
 */
using UnityEngine;

public class RatchetSync : MonoBehaviour
{
    public Transform pawlHub;
    public Transform pawls;
     
    private float totalHubRot;
    private float totalRatchetRot;
    private float prevHubRot;
    private bool engaged;

    void Update()
    {
        float hubRotation = pawlHub.localEulerAngles.y;

        float dif = Mathf.DeltaAngle(prevHubRot, hubRotation);

        totalHubRot += dif;

        // This is the hub's position within the current tooth; the pawls shrink by up to 7% as it
        // grows.
        float offset = (totalHubRot - totalRatchetRot + 360f) % 15f;
        pawls.localScale = new Vector3(1f - 0.07f * offset / 15f, 1f - 0.07f * offset / 15f, 1f);

        if(dif < 0 && !engaged)
        {
            // pawl had not been pressed as much; engage it

            float diff = (totalHubRot - dif - totalRatchetRot) % 15f;

            // Offset growing while the hub turns back means a tooth edge was passed, so the wheel
            // is caught from that edge.
            if(diff < offset)
            {
                totalRatchetRot -= 15f - offset;
                totalRatchetRot += dif;
                pawls.localScale = Vector3.one;
                engaged = true;
            } 
        } 
        else if(dif < 0)
        {
            totalRatchetRot += dif;
            pawls.localScale = Vector3.one;
        }
        else
        {
            float diff = (totalHubRot - dif - totalRatchetRot) % 15f;

            // Offset dropping, for example from 14° to 1°, means a tooth was passed, so the pawl
            // clicks.
            if(offset < diff)
                GetComponent<AudioSource>().Play();

            engaged = false;
        }

        transform.localRotation = Quaternion.Euler(-90f, 0f, totalRatchetRot);

        prevHubRot = hubRotation;
    }
}
