/*
 * A pressable button: Update slides it along local z toward 0 when pressed and toward 0.3 when
 * released, at 1 unit per second, zeroing local x and y.
 */
using UnityEngine;

public class OktossButton : MonoBehaviour
{
    private bool pressed = false;

    void Update()
    {
        if (pressed)
        {
            float z = Mathf.MoveTowards(transform.localPosition.z, 0, Time.deltaTime);
            transform.localPosition = z * Vector3.forward;
        }
        else
        {
            float z = Mathf.MoveTowards(transform.localPosition.z, 0.3f, Time.deltaTime);
            transform.localPosition = z * Vector3.forward;
        }
    }

    public void SetPressed(bool press)
    {
        // The sound plays only on a change from released to pressed, so repeated presses stay
        // quiet.
        if(press && !this.pressed)
        {
            this.GetComponent<AudioSource>().Play();
        }
        this.pressed = press;
    }

    public bool IsPressed()
    {
        return this.pressed;
    }
}
