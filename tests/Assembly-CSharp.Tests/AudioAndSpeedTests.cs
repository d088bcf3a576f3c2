/*
 * Drives the settings menu by named key taps, then checks three things for audio volumes, game
 * speed and physics step count: the value each page shows, what PlayerPrefs stores, and what a
 * newly started first level applies. A second class holds a mouse-wheel value on an
 * AdjustTimeScale label. It checks that this steps Time.timeScale and fixedDeltaTime together, and
 * that Application.Quit puts them back to 1 and 0.02.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AudioAndSpeedTests : SettingsTest
{
    /// <summary>
    /// Looks the mixer up on every use, through the AudioSettingsSystem found in the scene.
    /// </summary>
    private static AudioMixer mixer
    {
        get { return Object.FindObjectOfType<AudioSettingsSystem>().mixer; }
    }

    private static float Volume(string name)
    {
        mixer.GetFloat(name, out float volume);
        return volume;
    }

    [Fact]
    public void TheMusicVolumeStepsByFiveDecibelsAndIsKept()
    {
        OpenPage("audio");
        Select("music volume");
        // Music starts at -10 dB and one tap of d raises it one 5 dB step. MasterVolume is read
        // with a default of 1, so getting 0 shows the page stored the master value too.
        Assert.Equal("-10 dB", Value());
        Tap("d");
        Assert.Equal("-5 dB", Value());
        Assert.Equal(-5f, Volume("MusicVolume"));
        Assert.Equal(-5f, PlayerPrefs.GetFloat("MusicVolume", 0));
        Assert.Equal(0f, PlayerPrefs.GetFloat("MasterVolume", 1));

        // A frame after the first level starts, the mixer holds the stored values: music at -5 and
        // sound at 0.
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(-5f, Volume("MusicVolume"));
        Assert.Equal(0f, Volume("SoundVolume"));
    }

    [Fact]
    public void VolumesSnapToTheFiveDecibelGridWithinMinus80To20()
    {
        OpenPage("audio");
        // Five taps of d end at the 20 dB ceiling.
        for (int i = 0; i < 5; i++)
        {
            Tap("d");
        }
        Assert.Equal("20 dB", Value());
        // Off-grid mixer values snap to the next 5 dB step in the tapped direction: -12 up gives
        // -10 and -12 down gives -15. From -78, down clamps at -80, and a further tap leaves -80
        // stored.
        mixer.SetFloat("MasterVolume", -12);
        Tap("d");
        Assert.Equal("-10 dB", Value());
        mixer.SetFloat("MasterVolume", -12);
        Tap("a");
        Assert.Equal("-15 dB", Value());
        mixer.SetFloat("MasterVolume", -78);
        Tap("a");
        Assert.Equal("-80 dB", Value());
        Tap("a");
        Assert.Equal(-80f, PlayerPrefs.GetFloat("MasterVolume", 0));
    }

    [Fact]
    public void GameSpeedAndPhysicsStepChangeTheGameAndAreKept()
    {
        OpenPage("game");
        // Speed steps from 1 to 1.25. The step count goes from 200 to 500, which makes
        // fixedDeltaTime 1/500 = 0.002 s. Time.timeScale reads 0 while the menu is open.
        Assert.Equal("1", Value());
        Tap("d");
        Assert.Equal("1.25", Value());
        Assert.Equal(1.25f, PlayerPrefs.GetFloat("PhysicsTimescale", 0));
        Select("physics steps");
        Assert.Equal("200", Value());
        Tap("d");
        Assert.Equal("500", Value());
        Assert.Equal(0.002f, Time.fixedDeltaTime);
        Assert.Equal(0.002f, PlayerPrefs.GetFloat("PhysicsTimestep", 0));
        Assert.Equal(0f, Time.timeScale);

        // Leaving with escape applies the chosen speed, and the scene start checks that both
        // values survive.
        Tap("escape");
        Assert.Equal(1.25f, Time.timeScale);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(0.002f, Time.fixedDeltaTime);
        Assert.Equal(1.25f, Time.timeScale);
    }

    [Fact]
    public void SpeedAndStepStopAtTheEndsOfTheirLadders()
    {
        OpenPage("game");
        // Nine taps of a end at 0.1, the bottom of the speed ladder.
        for (int i = 0; i < 9; i++)
        {
            Tap("a");
        }
        Assert.Equal("0.1", Value());
        // The page steps from OverlayCamera.normalTimeScale. An off-ladder 0.7 moves to 0.75 on d
        // and to 0.6 on a, and at 4 a further d stays at 4.
        OverlayCamera.normalTimeScale = 0.7f;
        Tap("d");
        Assert.Equal("0.75", Value());
        OverlayCamera.normalTimeScale = 0.7f;
        Tap("a");
        Assert.Equal("0.6", Value());
        OverlayCamera.normalTimeScale = 4;
        Tap("d");
        Assert.Equal("4", Value());

        Select("physics steps");
        // From 500, three taps of d end at 1000. Six taps of a then end at 20 steps, a
        // fixedDeltaTime of 1/20 = 0.05 s.
        Tap("d");
        Tap("d");
        Tap("d");
        Assert.Equal("1000", Value());
        for (int i = 0; i < 6; i++)
        {
            Tap("a");
        }
        Assert.Equal("20", Value());
        Assert.Equal(0.05f, Time.fixedDeltaTime);
    }
}

public class TimeScaleWheelTests : EngineTest
{
    [Fact]
    public void TheMouseWheelStepsTheTimeScaleAndQuittingRestoresIt()
    {
        TextMeshProUGUI text = null;
        EngineHost.Build(() =>
        {
            GameObject label = new GameObject("Time Scale");
            text = label.AddComponent<TextMeshProUGUI>();
            label.AddComponent<AdjustTimeScale>();
        });
        // Holding the wheel at -1 for three frames brings the scale to 0.7 and the fixed step to
        // 0.7 × 0.02 = 0.014. Twenty more frames leave it at the 0.2 floor, and +1 for two frames
        // climbs back to 0.4.
        EngineHost.SetAxis("Mouse ScrollWheel", -1);
        EngineHost.Frames(3);
        Assert.Equal(0.7f, Time.timeScale, 4);
        Assert.Equal(0.014f, Time.fixedDeltaTime, 4);
        Assert.Equal("Time Scale : 0.7", text.text);
        EngineHost.Frames(20);
        Assert.Equal(0.2f, Time.timeScale, 4);

        EngineHost.SetAxis("Mouse ScrollWheel", 1);
        EngineHost.Frames(2);
        Assert.Equal(0.4f, Time.timeScale, 4);
        // The wheel is set back to 0 before the label is read, so the frame leaves the scale at
        // 0.4.
        EngineHost.SetAxis("Mouse ScrollWheel", 0);
        EngineHost.Frame();
        Assert.Equal("Time Scale : 0.4", text.text);

        Application.Quit();
        EngineHost.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }
}
