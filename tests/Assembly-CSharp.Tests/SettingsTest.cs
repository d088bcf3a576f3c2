using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tests that go through the settings pages of the first level's pause menu.</summary>
public abstract class SettingsTest : LevelTest
{
    protected static Menu menu
    {
        get { return OverlayCamera.currentMenu; }
    }

    /// <summary>Presses a key for a frame, then waits until the menu has acted, shows it and takes clicks again.</summary>
    protected static void Tap(string key)
    {
        Press(1, key);
        EngineHost.Frames(7);
    }

    protected static void OpenPage(string page)
    {
        Tap("escape");
        Select(page);
        Tap("space");
    }

    protected static void Select(string option)
    {
        for (int i = 0; i < 30 && Selected() != option; i++)
        {
            Tap("s");
        }
        Assert.Equal(option, Selected());
    }

    protected static string Selected()
    {
        return menu.options[menu.selectedIndex].GetComponent<Text>().text;
    }

    protected static string Value()
    {
        return menu.valueText.text;
    }
}
