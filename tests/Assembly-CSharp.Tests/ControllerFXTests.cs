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
        Assert.Equal(0, PlayerPrefs.GetInt("DS4ControllerIndex", -1));
        Select("rumble");
        Tap("d");
        Tap("d");
        Assert.Equal("0.5", Value());
        Select("keyboard lights");
        Tap("d");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("VibrationPower", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("EnableWooting", 0));

        ControllerFXSystem.SetControllerColor(new Color(1, 0.5f, 0.25f));
        ControllerFXSystem.SetControllerVibration(1, 0.5f);
        WaitFor(() => DS4Stub_Sent(1) == 0.5f && DS4Stub_Sent(4) == 0.25f && wooting_stub_key(5, 20) == 0xFF7F3F);
        Assert.Equal(1f, DS4Stub_Sent(0));
        Assert.Equal(0.25f, DS4Stub_Sent(2));
        Assert.Equal(0.5f, DS4Stub_Sent(3));

        Thread.Sleep(200);
        int resets = wooting_stub_resets();
        Tap("escape");
        Tap("escape");
        Select("quit");
        Tap("space");
        Assert.True(EngineHost.hasQuit);
        WaitFor(() => wooting_stub_resets() == resets + 1);
        Assert.Equal(0, wooting_stub_key(5, 20));
    }

    [Fact]
    public void ControllerIndexesWrapASavedIndexOutOfRangeMeansNoneAndALeftLevelStopsItsThread()
    {
        OpenPage("controller");
        Tap("a");
        Assert.Equal("controller 2", Value());
        Tap("d");
        Assert.Equal("none", Value());
        Assert.Equal(-1, PlayerPrefs.GetInt("DS4ControllerIndex", 0));

        Thread.Sleep(200);
        int resets = wooting_stub_resets();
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
