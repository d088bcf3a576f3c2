/*
 * A one-shot switch: the marble entering the trigger fires callback, lights the glass and plays a
 * sound. A saved activation restores the lit glass without firing callback again.
 */
using UnityEngine;
using UnityEngine.Events;

public class LaboratoryButton : Saveable {
    public UnityEvent callback;
    public Renderer glass;
    public Material offMaterial;
    public Material onMaterial;
    private bool activated;

    void OnTriggerEnter(Collider other) {
        if (activated) {
            return;
        }
        if (other.GetComponent<MarbleControl>() != null) {
            callback.Invoke();
            SetActivated(true);
            GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Also callable from outside to reset the button so it can fire again.
    /// </summary>
    public void SetActivated(bool newActivated) {
        activated = newActivated;
        glass.material = activated ? onMaterial : offMaterial;
    }

    public bool GetActivated() {
        return activated;
    }

    public override string Save() {
        return activated.ToString();
    }

    public override void Load(string saveData) {
        if (bool.Parse(saveData)) {
            SetActivated(true);
        }
    }
}
