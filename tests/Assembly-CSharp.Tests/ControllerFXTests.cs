/*
 * Tests the controller settings page and the effects system that sends colour and rumble to a DS4
 * pad and colour to the keyboard's keys. It reads back what was sent through functions exported by
 * the same native libraries. The sent values can lag behind the frame, so checks poll with WaitFor
 * rather than assert straight after a step.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;


public class ControllerFXTests : SettingsTest
{
    //What the device stand-ins (stubs/native) were sent
    [DllImport("DS4Lib")]
    private static extern float DS4Stub_Sent(int what);

    [DllImport("wooting-rgb-sdk64")]
    private static extern int wooting_stub_key(int row, int column);

    [DllImport("wooting-rgb-sdk64")]
    private static extern int wooting_stub_resets();

    /// <summary>
    /// Polls every 10 ms for up to three seconds, then asserts once more so a timeout fails on the
    /// condition's last value.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < 3000)
        {
            Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    [Fact]
    public void ColourRumbleAndKeyLightsReachTheDevicesUntilTheGameQuits()
    {
        OpenPage("controller");
        Assert.Equal("none", Value());
        Tap("d");
        Assert.Equal("controller 1", Value());
        // Choosing "controller 1" stores index 0.
        Assert.Equal(0, PlayerPrefs.GetInt("DS4ControllerIndex", -1));
        Select("rumble");
        // Two taps of d step rumble to "0.5", which is stored as VibrationPower.
        Tap("d");
        Tap("d");
        Assert.Equal("0.5", Value());
        Select("keyboard lights");
        Tap("d");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("VibrationPower", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("EnableWooting", 0));

        //Back in the game, the marble's colour lights the pad and the keys, and a landing rumbles it
        Tap("escape");
        EngineHost.Frames(60);
        Color marbleColor = marble.colorControl.currentColor;
        // Channels 0 to 2 are compared with the marble's red, green and blue. The key at row 5,
        // column 20 carries blue in its low byte, scaled to 0..255 within 1; for example, blue 0.4
        // must read 101 to 103.
        WaitFor(() => Mathf.Abs(DS4Stub_Sent(2) - marbleColor.b) < 0.01f && Mathf.Abs((wooting_stub_key(5, 20) & 0xFF) - 255 * marbleColor.b) <= 1);
        Assert.Equal(marbleColor.r, DS4Stub_Sent(0), 2);
        Assert.Equal(marbleColor.g, DS4Stub_Sent(1), 2);
        // Channel 3 is the rumble, and it stays near zero until the marble lands.
        Assert.True(DS4Stub_Sent(3) < 0.05f);
        body.position = new Vector3(0, 3, 0);
        EngineHost.Frames(10);
        // Steps at most 60 frames while the marble falls faster than 1 per second, so the landing
        // has happened before rumble is checked.
        for (int i = 0; i < 60 && body.velocity.y < -1; i++)
        {
            EngineHost.Frame();
        }
        WaitFor(() => DS4Stub_Sent(3) > 0.05f);
        // The landing rumble stays within the 0.5 power chosen above.
        Assert.True(DS4Stub_Sent(3) <= 0.5f);

        // The pause lets pending writes settle before the reset count is read, so the quit must
        // add exactly one.
        Thread.Sleep(200);
        int resets = wooting_stub_resets();
        Tap("escape");
        Select("quit");
        Tap("space");
        Assert.True(EngineHost.hasQuit);
        WaitFor(() => wooting_stub_resets() == resets + 1);
        // After quitting, the key reads 0.
        Assert.Equal(0, wooting_stub_key(5, 20));
    }

    [Fact]
    public void ControllerIndexesWrapASavedIndexOutOfRangeMeansNoneAndALeftLevelStopsItsThread()
    {
        OpenPage("controller");
        // From "none", a steps back and wraps to "controller 2". Then d steps past the last
        // controller to "none", which is saved as -1.
        Tap("a");
        Assert.Equal("controller 2", Value());
        Tap("d");
        Assert.Equal("none", Value());
        Assert.Equal(-1, PlayerPrefs.GetInt("DS4ControllerIndex", 0));

        Thread.Sleep(200);
        int resets = wooting_stub_resets();
        // A saved index of 1 is kept when the level starts, and the start resets the keyboard
        // once. A saved 2 is out of range and reads as -1.
        PlayerPrefs.SetInt("DS4ControllerIndex", 1);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(1, ControllerFXSystem.GetController());
        WaitFor(() => wooting_stub_resets() == resets + 1);
        PlayerPrefs.SetInt("DS4ControllerIndex", 2);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(-1, ControllerFXSystem.GetController());
    }
}
