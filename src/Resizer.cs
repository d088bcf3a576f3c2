/*
 * Lets the player change a scale level t in [-1, 1] with horizontal input while the marble is held
 * in a cage. The cage scales by 5^t, and the global shader scale becomes 1/5^(t+baseLevel).
 * ResizerMesh starts resizing and the jump control stops it. When not resizing, Update reads t
 * back from the shader scale.
 */
using UnityEngine;

public class Resizer : MonoBehaviour
{

    public Transform marbleSnap, cage;
    bool resizing = false;

    MarbleControl marble;

    float resizeTimer = 0;

    float t = 0;

    public AudioSource twistSource;

    public AudioClip biggerClip, smallerClip;

    public int baseLevel = 0;

    void SetScales(bool resizing)
    {
        // t = 1 gives a cage scale of 0.2 × 5 = 1 and t = -1 gives 0.04; the cage spins 720° per
        // unit of t.
        float lat = Mathf.Pow(5, t);
        float globalScale = Mathf.Pow(5, t + baseLevel);

        cage.localEulerAngles = -Vector3.up * t * 720;
        
        cage.localScale = 0.2f * lat * Vector3.one;
        
        if(resizing) {
            // With baseLevel 0 and t = 1 the shader scale becomes 1/5.
            UpdateHyperShader.instance.SetGlobalScale(1 / globalScale);
            marble.transform.position = marbleSnap.position;
        }
    }

    
    // Update is called once per frame
    void Update()
    {


        resizeTimer -= Time.deltaTime;

        if(resizing) {
            if(ModuleLists.GetControl("jump") > 0.5f) StopResizing();
            float prevT = t;
            // Full stick changes t by one unit per second.
            t += InputSystem.GetControl("Horizontal") * Time.deltaTime;
            t = Mathf.Clamp(t, -1, 1);

            // Near-centered stick lets t drift to the nearest integer at 1 per second, so t rests
            // at -1, 0 or 1.
            if(Mathf.Abs(InputSystem.GetControl("Horizontal")) < 0.1f) {
                t = Mathf.MoveTowards(t, Mathf.Round(t), Time.deltaTime);
            }


            if(prevT == t && twistSource.isPlaying) twistSource.Stop();
            
            // The clip restarts only when nothing plays or the direction reverses, so a steady
            // twist keeps one clip running.
            if(prevT > t) {
                if(!twistSource.isPlaying || twistSource.clip == biggerClip) {
                    twistSource.clip = smallerClip;
                    twistSource.Play();
                }
            }
            if(prevT < t) {
                if(!twistSource.isPlaying || twistSource.clip == smallerClip) {
                    twistSource.clip = biggerClip;
                    twistSource.Play();
                }
            }

            // Turns the marble by the same angle as the cage so it spins along with it.
            marble.transform.Rotate(-Vector3.up, (t - prevT) * 720, Space.World);

            SetScales(true);
        } else {
            float globalScale = 1 / UpdateHyperShader.instance.GetGlobalScale();
            // Recovers t from the shader scale, e.g. shader scale 1/25 with baseLevel 1 gives
            // log5(25) - 1 = 1.
            t = Mathf.Clamp(Mathf.Log(globalScale, 5) - baseLevel, -1, 1);
            SetScales(false);
        }

    }

    public void StartResizing(MarbleControl theMarble) {
        if(resizeTimer <= 0) {
            if(!resizing) {
                GetComponent<AudioSource>().Play();
            }
            resizing = true;
            marble = theMarble;
        }
    }

    public void StopResizing() {
        if(!resizing) return;
        GetComponent<AudioSource>().Play();
        // Rounding before the last SetScales leaves the shader on a whole power of 5.
        t = Mathf.Round(t);
        SetScales(true);
        resizing = false;
        marble.GetComponent<Rigidbody>().AddForce(7.5f * Vector3.up, ForceMode.VelocityChange);
        resizeTimer = .5f;
    }
    
}
