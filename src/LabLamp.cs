/*
 * Flickers the lamps on when the marble first enters the trigger, then leaves them lit; whether it
 * was triggered is saved.
 */
using UnityEngine;

public class LabLamp : Saveable {
    /// <summary>
    /// -1 means untriggered; once triggered, t counts up to 1 and stays there.
    /// </summary>
    private float t = -1;
    public Renderer lamp1;
    public Renderer lamp2;
    public Material lamp1Material;
    public Material lamp2Material;
    public Material offMaterial;
    public Light light;

    private void OnTriggerEnter(Collider other) {
        if (other.GetComponent<MarbleControl>() != null) {
            if (t < 0) {
                t = 0;
                GetComponent<AudioSource>().Play();
            }
        }
    }

    void Update() {
        if (t > -0.5f) {
            t += Time.deltaTime;
        }
        if (t > 1) {
            t = 1;
        }
        // Lit for t in 0..0.1 and 0.2..0.3 and from 0.6 on, giving two flashes before staying on.
        if (t > 0 && t < 0.1f || (t > 0.2f && t < 0.3f || t > 0.6f)) {
            lamp1.material = lamp1Material;
            lamp2.material = lamp2Material;
            light.enabled = true;
        } else {
            lamp1.material = offMaterial;
            lamp2.material = offMaterial;
            light.enabled = false;
        }
    }

    public override string Save() {
        return (t > -0.5f).ToString();
    }

    public override void Load(string saveData) {
        // Restores straight to lit without the sound.
        if (bool.Parse(saveData)) {
            t = 1;
        }
    }
}
