/*
 * Drives the pause menu by key taps and checks the credits page, the extra option shown in
 * subspace, and button borders. A separate level test checks the debug counters. Menu tests read
 * the selected entry by name, and objects needed before the first frame are made inside
 * EngineHost.Build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuPageTests : SettingsTest
{
    [Fact]
    public void TheCreditsRollWhileTheirPageIsOpenAndResetWhenLeft()
    {
        // Opening the menu shows a model clone, which the credits page hides and leaving the page
        // shows again.
        Tap("escape");
        GameObject fakeMarble = GameObject.Find("Model(Clone)");
        Select("credits");
        Tap("space");
        Transform credits = Object.FindObjectOfType<MenuCredits>().credits;
        Assert.False(fakeMarble.activeSelf);
        EngineHost.Frames(60);
        Assert.True(credits.gameObject.activeSelf);
        // After 60 frames the credits must be above -17 + 29 × 60 / 3600, about -16.52. Leaving
        // and reopening the page puts them back below -16.9.
        Assert.True(credits.localPosition.y > -17f + 29f * 60 / 3600);

        Tap("mouse 1");
        Assert.Equal("credits", Selected());
        Assert.False(credits.gameObject.activeSelf);
        Assert.True(fakeMarble.activeSelf);
        Tap("space");
        EngineHost.Frames(2);
        Assert.True(credits.localPosition.y < -16.9f);
    }

    [Fact]
    public void InSubspaceTheExtraOptionLeadsBackToTheMainLevel()
    {
        // The saved previous scene is where the subspace option leads. Choosing it loads garden
        // and leaves time scale at 1.
        SaveSystem.SetString(":SubspacePreviousScene", "garden");
        GameObject sky = null;
        EngineHost.Build(() => sky = new GameObject("Subspace Sky").AddComponent<SubspaceSky>().gameObject);
        EngineHost.Frame();
        // After one frame the sky sits at the main camera's position.
        Assert.Equal(Camera.main.transform.position, sky.transform.position);

        Tap("escape");
        Tap("s");
        Assert.Equal("back to main level", Selected());
        Assert.Equal("Exit Subspace and return to the main level", menu.descriptionText.text);
        Tap("space");
        Assert.Equal("garden", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AButtonBorderShowsInTheColourAsked()
    {
        ButtonBorderHolder holder = new GameObject("Button").AddComponent<ButtonBorderHolder>();
        holder.border = new GameObject("Border").AddComponent<MeshRenderer>();
        holder.border.sharedMaterial = LevelScene.Blank("Border");
        // Turning the border off also sets its colour back to white, besides disabling it.
        holder.SetBorder(true, Color.red);
        Assert.True(holder.border.enabled);
        Assert.Equal(Color.red, holder.border.material.GetColor("_Color"));
        holder.SetBorder(false);
        Assert.False(holder.border.enabled);
        Assert.Equal(Color.white, holder.border.material.GetColor("_Color"));
    }
}

/// <summary>
/// Runs in a level rather than the settings menu, so the marble and its camera are present for the
/// debug info and the subspace intro.
/// </summary>
public class DebugToolTests : LevelTest
{
    [Fact]
    public void TheCountersShowFramesASecondAndTheSubspaceTitleAndMarblePosition()
    {
        Text fps = null, info = null;
        GameObject background = null;
        SubSpaceCameraIntro intro = null;
        EngineHost.Build(() =>
        {
            fps = new GameObject("FPS").AddComponent<Text>();
            fps.gameObject.AddComponent<FpsCounter>();
            info = new GameObject("Debug Info").AddComponent<Text>();
            background = new GameObject("Debug Background");
            DebugInfo debug = info.gameObject.AddComponent<DebugInfo>();
            debug.background = background;
            debug.marble = marble;
            debug.camera = marble.camera;
            intro = new GameObject("Intro").AddComponent<SubSpaceCameraIntro>();
            intro.title = "subspace of the split complex";
            intro.length = 2;
            intro.transform.position = new Vector3(0, 20, -20);
        });
        EngineHost.Frame();
        // The debug info and its background start hidden, and the camera starts at the intro's
        // position with marble control off. After 200 frames control is back and the camera is
        // within 5 of the body.
        Assert.False(info.gameObject.activeSelf);
        Assert.False(background.activeSelf);
        Assert.Equal(intro.transform.position, marble.camera.transform.position);
        Assert.False(marble.enabled);

        EngineHost.Frames(200);
        Assert.Equal("60 fps", fps.text);
        Assert.True(marble.enabled);
        Assert.True((marble.camera.transform.position - body.position).magnitude < 5f);
        // With time scale 0 after escape, the counter still reads 60 fps. The info text joins the
        // title, a no-room tag and the body position to two decimals.
        Press(1, "escape");
        EngineHost.Frames(45);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("60 fps", fps.text);
        info.gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal("subspace of the split complex - (no room)     x=0.00 y=0.20 z=0.00", info.text);
    }
}
