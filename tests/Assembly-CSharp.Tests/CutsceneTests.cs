/*
 * Tests that a cutscene takes the camera to its shot, turns off the marble and the pause menu
 * while it runs, and plays its voice-over. Afterwards it gives control back with the camera near
 * the marble again.
 */
using UnityEngine;
using Xunit;

public class CutsceneTests : LevelTest
{
    [Fact]
    public void ACutsceneTakesTheCameraAndControlsForItsLengthAndGivesThemBack()
    {
        GameObject shot = new GameObject("Cutscene");
        shot.transform.position = new Vector3(10, 5, 10);
        shot.AddComponent<AudioSource>().clip = LevelScene.Clip("line", 3);
        shot.AddComponent<VoiceOver>();
        Cutscene cutscene = shot.AddComponent<Cutscene>();
        cutscene.length = 2;

        cutscene.StartCutscene();
        EngineHost.Frame();
        Assert.Equal(shot.transform.position, marble.camera.transform.position);
        Assert.False(marble.enabled);
        Assert.False(OverlayCamera.gamePauseEnabled);
        Assert.True(shot.GetComponent<AudioSource>().isPlaying);
        // Escape during the cutscene must not pause the game.
        Press(1, "escape");
        Assert.False(OverlayCamera.gameIsPaused);

        EngineHost.Frames(60);
        // Starting again 60 frames after the first start, the pause comes back by frame 59 while
        // the marble is still off. The marble is enabled again only after 60 more frames.
        cutscene.StartCutscene();
        EngineHost.Frames(59);
        Assert.True(OverlayCamera.gamePauseEnabled);
        Assert.False(marble.enabled);
        EngineHost.Frames(60);
        Assert.True(marble.enabled);
        // Once control returns, the camera is within 3.2 of the marble.
        Assert.True((marble.camera.transform.position - body.position).magnitude < 3.2f);
    }
}
