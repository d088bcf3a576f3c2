/*
 * Spins a pickup that, when the player touches it, pauses play, runs the get-module animation,
 * grants the named module through ModuleLists and then removes itself.
 */
using UnityEngine;

public class ModuleBall : MonoBehaviour
{
    public GameObject module; // which prefab to put on marble
    public string moduleName; // which control the marble will have
    public int panelIndex; // position of the panel in GetModuleAnimation
    MarbleControl marble;

    public VoiceOver voiceOver;

    private void Update()
    {
        // Turns 90 degrees per second about the vertical axis.
        transform.Rotate(Vector3.up * 90f * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
        {
            return;
        }

        OverlayCamera.gameIsPaused = true;
        OverlayCamera.gamePauseEnabled = false;
        FindObjectOfType<OverlayCamera>().ActivateGMA();
        FindObjectOfType<GetModuleAnimation>().DoMyThing(module, panelIndex, moduleName);

        // Hidden at once so it cannot trigger again; the Destroy and the voice-over wait for the
        // 0.1-second Invoke.
        gameObject.SetActive(false);

        marble = other.GetComponent<MarbleControl>();
        Invoke("GiveMarbleModuleMaterial", 0.1f);

        ModuleLists.GiveModule(moduleName);
    }

    private void GiveMarbleModuleMaterial()
    {
        Destroy(gameObject);
        if (voiceOver != null)
        {
            voiceOver.StartAudioClip();
        }
    }
}
