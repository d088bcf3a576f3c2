using UnityEngine;

//The dynamo level's music: a steady loop, and a layer that swells on every jump of the marble and dies away
public class DynamoMusic : MusicInterface
{
    public AudioSource baseLoop;
    public AudioSource jumpLayer;

    private float jumpVolume;
    private float globalVolume = 1f;
    private float globalTarget = 1f;

    public void StartJump()
    {
        jumpVolume = 1f;
        if (!jumpLayer.isPlaying)
        {
            jumpLayer.Play();
        }
    }

    public override void GlobalFadeIn()
    {
        globalTarget = 1f;
    }

    public override void GlobalFadeOut()
    {
        globalTarget = 0f;
    }

    private void Update()
    {
        globalVolume = Mathf.MoveTowards(globalVolume, globalTarget, Time.unscaledDeltaTime / 2f);
        jumpVolume = Mathf.MoveTowards(jumpVolume, 0f, Time.deltaTime);
        baseLoop.volume = globalVolume;
        jumpLayer.volume = globalVolume * jumpVolume;
    }
}
