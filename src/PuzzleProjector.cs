/*
 * Holds a marble on a snap point while its input goes to a KleinPuzzle. A collision reported by
 * ProjectorMesh starts projecting, and the jump control stops it. Update flickers the cone and
 * puzzle renderers on through appearT.
 */
using UnityEngine;

public class PuzzleProjector : MonoBehaviour
{
    bool projecting = false;
    public Transform marbleSnap, cage;
    public Transform cameraPos;

    MarbleControl marble;

    float projectTimer = 0;

    public Renderer coneRenderer, puzzleRenderer;

    public KleinPuzzle puzzle;

    float appearT = 0;

    public AudioSource onoffSound, humSound;
    
    // Update is called once per frame
    void Update()
    {
        // appearT rises at 2 per second while projecting and is capped at 0.5. The renderers show
        // at 0.05–0.1 and at 0.25–0.3, then stay on past 0.45, giving two flashes before steady
        // light.
        appearT = Mathf.Clamp(appearT, 0f, .5f);
        bool onState = false;
        if(appearT > .05f && appearT < .1f) onState = true;
        if(appearT > .25f && appearT < .3f) onState = true;
        if(appearT > .45f) onState = true;
        coneRenderer.enabled = onState;
        puzzleRenderer.enabled = onState;

        projectTimer -= Time.deltaTime;

        if(projecting) {
            appearT += Time.deltaTime * 2;
            if(ModuleLists.GetControl("jump") > 0.5f) StopProjecting();
            // Re-pinning the marble every frame keeps physics from moving it off the snap point.
            marble.transform.position = marbleSnap.position;
        } else {
            appearT = 0;
        }
        
    }

    public void StartProjecting(MarbleControl theMarble) {
        // The 0.5 s cooldown set by StopProjecting stops a marble that is still touching the mesh
        // after launch from re-entering at once.
        if(projectTimer <= 0) {
            if(!projecting) {
                GetComponent<AudioSource>().Play();
                onoffSound.Play();
                if(!humSound.isPlaying) humSound.Play();
            }
            projecting = true;
            marble = theMarble;
            marble.camera.EnableOverride(cameraPos);
            marble.camera.SetSpeedMod(2);
            marble.DisableControls();
            marble.tag = "Untagged";
            OverlayCamera.gamePauseEnabled = false;
            puzzle.SetControllable(true);
        }
    }

    public void StopProjecting() {
        if(!projecting) return;
        GetComponent<AudioSource>().Play();
        onoffSound.Play();
        if(humSound.isPlaying) humSound.Stop();
        projecting = false;
        // The upward velocity change lifts the marble clear of the mesh, and the cooldown covers
        // the time it needs to leave.
        marble.GetComponent<Rigidbody>().AddForce(7.5f * Vector3.up, ForceMode.VelocityChange);
        projectTimer = .5f;
        marble.camera.DisableOverride();
        marble.EnableControls();
        marble.tag = "Player";
        OverlayCamera.gamePauseEnabled = true;
        puzzle.SetControllable(false);
    }
    
}
