/*
 * Opens a six-panel sliding door when all three laser flags are set and closes it while inBoss is
 * true, which OnRespawn clears. The first opening plays a cutscene once; only that seen flag is
 * saved.
 */
using UnityEngine;

public class LabBossDoor : Saveable, HasOnRespawn {
    float t;
    int dir = -1;
    public Transform left1;
    public Transform left2;
    public Transform left3;
    public Transform right1;
    public Transform right2;
    public Transform right3;

    public Cutscene firstOpenCutscene;

    bool laser1;
    bool laser2;
    bool laser3;
    bool inBoss;
    bool seenScene;

    private bool registered;

    // Start is called before the first frame update
    void Start() {
        laser1 = false;
        laser2 = false;
        laser3 = false;
        inBoss = false;
    }

    // Update is called once per frame
    void Update() {
        // Registration waits until the main camera's marble exists, then happens once.
        if (!registered && Camera.main.GetComponent<MarbleCamera>() != null && Camera.main.GetComponent<MarbleCamera>().marble != null) {
            Camera.main.GetComponent<MarbleCamera>().marble.RegisterRespawn(this);
            registered = true;
        }
        if (laser1 && laser2 && laser3 && dir < 0 && !seenScene) {
            firstOpenCutscene.StartCutscene();
            seenScene = true;
        }
        int lastDir = dir;
        dir = (laser1 && laser2 && laser3 && !inBoss) ? 1 : -1;
        // The door sound plays whenever the open or close direction flips.
        if (dir != lastDir) {
            GetComponent<AudioSource>().Play();
        }
        // t runs from 0 to 3 at 3 per second, so a full open or close takes one second.
        t += Time.deltaTime * dir * 3;
        if (t >= 3) {
            t = 3;
        }
        if (t < 0) {
            t = 0;
        }
        // Panels telescope: the first moves 1.8 per unit of t, the second starts after t passes 1,
        // the third after 2; at t 3 they sit at 5.4, 3.6 and 1.8.
        right1.transform.localPosition = Vector3.right * 1.8f * t;
        right2.transform.localPosition = Vector3.right * Mathf.Max(0, 1.8f * t - 1.8f);
        right3.transform.localPosition = Vector3.right * Mathf.Max(0, 1.8f * t - 3.6f);
        left1.transform.localPosition = -Vector3.right * 1.8f * t;
        left2.transform.localPosition = -Vector3.right * Mathf.Max(0, 1.8f * t - 1.8f);
        left3.transform.localPosition = -Vector3.right * Mathf.Max(0, 1.8f * t - 3.6f);
    }

    public void SetLaser1(bool val) {
        laser1 = val;
    }

    public void SetLaser2(bool val) {
        laser2 = val;
    }

    public void SetLaser3(bool val) {
        laser3 = val;
    }

    public void SetInBoss(bool val) {
        inBoss = val;
    }

    public void OnRespawn() {
        inBoss = false;
    }

    public bool IsInBoss() {
        return inBoss;
    }

    public override string Save() {
        return seenScene.ToString();
    }

    public override void Load(string saveData) {
        seenScene = bool.Parse(saveData);
    }
}
