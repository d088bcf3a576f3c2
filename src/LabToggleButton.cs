/*
 * A two-state switch whose glass shows leftMaterial or rightMaterial. toggleCallback and the sound
 * fire only when a call changes the side, so pressing the same side again does nothing. Load
 * restores the side and material without firing either.
 */
using UnityEngine;
using UnityEngine.Events;

public class LabToggleButton : Saveable
{
    public UnityEvent toggleCallback;

    public Renderer glass;
    public Material leftMaterial;
    public Material rightMaterial;
    
    private bool isRightActivated;

    public void ActivateLeft()
    {
        if (isRightActivated)
        {
            glass.material = leftMaterial;
            toggleCallback.Invoke();
            GetComponent<AudioSource>().Play();
        }

        isRightActivated = false;
    }

    public void ActivateRight()
    {
        if (!isRightActivated)
        {
            glass.material = rightMaterial;
            toggleCallback.Invoke();
            GetComponent<AudioSource>().Play();
        }

        isRightActivated = true;
    }

    public override void Load(string saveData)
    {
        isRightActivated = bool.Parse(saveData);
        if (isRightActivated)
        {
            glass.material = rightMaterial;
        }
        else
        {
            glass.material = leftMaterial;
        }
    }

    public override string Save()
    {
        return isRightActivated.ToString();
    }
}
