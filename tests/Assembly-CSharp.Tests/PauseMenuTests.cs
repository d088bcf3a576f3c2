/*
 * Drives a loaded level with key presses and checks that escape pauses the game, writes the save
 * file, frees the cursor and freezes the marble. It also checks that the menu selection wraps at
 * both ends, and that the confirm and back inputs each close the menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PauseMenuTests : LevelTest
{
    [Fact]
    public void EscapePausesSavesAndTheMenuSelectionWraps()
    {
        Press(30, "w");
        Press(1, "escape");
        EngineHost.Frame();
        Assert.True(OverlayCamera.gameIsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        string save = File.ReadAllText(SaveFile());
        Assert.Contains("=> MarbleUpgrades", save);
        Assert.Contains("=> ModuleLists", save);
        Vector3 frozen = body.position;

        Menu menu = OverlayCamera.currentMenu;
        Assert.Equal(0, menu.selectedIndex);
        // From index 0, w wraps to the last option, and s then wraps back to 0.
        Press(1, "w");
        EngineHost.Frame();
        Assert.Equal(menu.options.Length - 1, menu.selectedIndex);
        Press(1, "s");
        EngineHost.Frame();
        Assert.Equal(0, menu.selectedIndex);
        Assert.Equal("Back to the game.", menu.descriptionText.text);
        Assert.Equal(frozen, body.position);

        Press(1, "escape");
        EngineHost.Frame();
        Assert.False(OverlayCamera.gameIsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(OverlayCamera.currentMenu);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void CrossRunsTheSelectedOptionAndCircleLeavesTheMenu()
    {
        Press(1, "escape");
        EngineHost.Frame();
        // Space confirms option 0, "Back to the game.", which unpauses.
        Press(1, "space");
        EngineHost.Frame();
        Assert.False(OverlayCamera.gameIsPaused);

        EngineHost.Frames(30);
        Press(1, "escape");
        EngineHost.Frame();
        Assert.True(OverlayCamera.gameIsPaused);
        // Mouse 1 leaves the menu without choosing an option, clearing currentMenu.
        Press(1, "mouse 1");
        EngineHost.Frame();
        Assert.False(OverlayCamera.gameIsPaused);
        Assert.False(OverlayCamera.currentMenu);
    }
}
