/*
 * Drives the graphics page of the settings menu with key taps and checks what applying does. The
 * new preset and resolution take effect at once with keep selected, and they revert after 620
 * frames unless keep is pressed. A kept preset is stored in PlayerPrefs and used by the next
 * level. The other tests cover reverting a window size and how the choice lists step.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class GraphicsSettingsTests : SettingsTest
{
    [Fact]
    public void APresetAndResolutionAreAppliedThenRevertedByTheTimerOrKept()
    {
        // The profile is taken before any change so that bloom can be checked after apply and
        // after the revert.
        PostProcessingProfile profile = Object.FindObjectOfType<GraphicsSettingsSystem>().profile;
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);

        OpenPage("graphics");
        Assert.Equal("high", Value());
        Tap("d");
        Assert.Equal("low", Value());
        Select("resolution");
        Assert.Equal("1280 x 720", Value());
        Tap("d");
        Assert.Equal("1600 x 900", Value());
        // Choosing a value alone changes nothing until apply is pressed.
        Assert.Equal(1280, Screen.currentResolution.width);
        Select("apply");
        Tap("space");
        Assert.Equal("keep", Selected());
        Assert.Equal(1600, Screen.currentResolution.width);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(RenderingPath.Forward, Camera.main.renderingPath);
        Assert.False(profile.bloom.enabled);

        // With no answer to the keep prompt, the selection returns to apply and the earlier
        // resolution, shadows and bloom come back.
        EngineHost.Frames(620);
        Assert.Equal("apply", Selected());
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        Assert.True(profile.bloom.enabled);
        Assert.Equal(1f, profile.bloom.settings.bloom.intensity);
        Select("quality");
        Assert.Equal("high", Value());

        Tap("d");
        Select("apply");
        Tap("space");
        // The second space presses keep, so the later timer leaves the low preset in place.
        Tap("space");
        Assert.Equal("apply", Selected());
        Assert.Contains("\"settingsName\":\"low\"", PlayerPrefs.GetString("ShaderSettings", ""));
        EngineHost.Frames(620);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);

        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(1, QualitySettings.shadowCascades);
        Assert.Equal(ScreenSpaceReflectionModel.SSRResolution.Low, Object.FindObjectOfType<GraphicsSettingsSystem>().profile.screenSpaceReflection.settings.reflection.reflectionQuality);
        Assert.False(Object.FindObjectOfType<GraphicsSettingsSystem>().profile.screenSpaceReflection.enabled);
    }

    [Fact]
    public void RevertingInAWindowGivesBackTheWindowSizeNotTheDesktops()
    {
        // The desktop is set larger than the window, so a revert to the desktop size would show as
        // 2560 wide.
        Screen.desktop = new Resolution { width = 2560, height = 1440, refreshRate = 60 };
        OpenPage("graphics");
        Select("resolution");
        Tap("d");
        Select("apply");
        Tap("space");
        Assert.Equal(1600, Screen.width);
        EngineHost.Frames(620);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
    }

    [Fact]
    public void PresetsAndResolutionsWrapAndAnUnlistedValueStepsToItsNeighbour()
    {
        OpenPage("graphics");
        // Presets wrap: from high, a gives medium, then low, then high again, and d from high
        // gives low.
        Tap("a");
        Assert.Equal("medium", Value());
        Tap("a");
        Tap("a");
        Assert.Equal("high", Value());

        Select("bloom");
        Assert.Equal("1", Value());
        // Changing one setting turns the preset into custom. From custom, d goes to low and a goes
        // to high.
        Tap("d");
        Assert.Equal("0", Value());
        Select("quality");
        Assert.Equal("custom", Value());
        Tap("d");
        Assert.Equal("low", Value());
        Select("bloom");
        Tap("d");
        Select("quality");
        Assert.Equal("custom", Value());
        Tap("a");
        Assert.Equal("high", Value());

        Select("resolution");
        Tap("a");
        Assert.Equal("2560 x 1440", Value());
        Tap("d");
        Assert.Equal("1280 x 720", Value());
        // 1700 x 1000 is not in the list, so d moves to the next larger entry and a moves to the
        // next smaller one.
        GraphicsSettingsSystem.resolution = new Resolution { width = 1700, height = 1000 };
        Tap("d");
        Assert.Equal("1920 x 1080", Value());
        GraphicsSettingsSystem.resolution = new Resolution { width = 1700, height = 1000 };
        Tap("a");
        Assert.Equal("1600 x 900", Value());
    }
}
