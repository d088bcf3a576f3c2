/*
 * Swings the walkway between two angles over half a second and reverses on Toggle; the direction
 * is saved, and a load overrides startsDown.
 */
using UnityEngine;

public class LabFlipWalkway : Saveable {
    public bool startsDown;
    private float t;
    private int dir = -1;
    private bool loaded;

    void Start() {
        if (startsDown && !loaded) {
            t = 1;
            dir = 1;
        }
    }

    void Update() {
        t += Time.deltaTime * dir * 2;
        t = Mathf.Clamp01(t);
        // t 0 gives -147.9946 degrees and t 1 gives -32.0054.
        transform.localRotation = Quaternion.Euler(-147.9946f + 115.9892f * t, 0, 0);
    }

    public void Toggle() {
        dir = -dir;
        GetComponent<AudioSource>().Play();
    }

    public override string Save() {
        return dir.ToString();
    }

     public override void Load(string saveData) {
        loaded = true;
        dir = int.Parse(saveData);
        if (dir > 0) {
            t = 1;
        }
    }
}
