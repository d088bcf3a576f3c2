/*
 * Checks key bindings against InputSystem controls: control values, presses that count for a
 * single frame, menu mode reading 0 unless asked, and defaults versus values saved in PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class InputTests : LevelTest
{
    [Fact]
    public void ABoundKeyGivesItsControlsValueAndAPressCountsOnce()
    {
        EngineHost.Hold("w", "space");
        EngineHost.Frame();
        Assert.Equal(1f, InputSystem.GetControl("Vertical"));
        Assert.True(InputSystem.GetControlPressed("Cross"));
        EngineHost.Frame();
        Assert.Equal(1f, InputSystem.GetControl("Cross"));
        // Pressed is true only on the first frame a key is held, while the value stays at 1.
        Assert.False(InputSystem.GetControlPressed("Cross"));

        // Hold sets the whole held set, so space is released here and Cross drops to 0.
        EngineHost.Hold("s");
        EngineHost.Frame();
        Assert.Equal(-1f, InputSystem.GetControl("Vertical"));
        Assert.True(InputSystem.GetControlPressedNeg("Vertical"));
        Assert.Equal(0f, InputSystem.GetControl("Cross"));

        InputSystem.SetInMenu(true);
        // In a menu, controls read 0 unless the second argument asks for menu input.
        Assert.Equal(0f, InputSystem.GetControl("Vertical"));
        Assert.Equal(-1f, InputSystem.GetControl("Vertical", true));
    }

    [Fact]
    public void MissingPlayerPrefsGiveTheDefaultsAndSavedOnesAreUsed()
    {
        Assert.Equal(0.005f, Time.fixedDeltaTime);
        Assert.Equal(1f, InputSystem.cameraSpeed);
        Assert.Equal(1f, OverlayCamera.normalTimeScale);

        PlayerPrefs.SetFloat("PhysicsTimestep", 0.01f);
        PlayerPrefs.SetFloat("CameraSpeed", 2f);
        PlayerPrefs.SetString("KeyboardBindings", "{\"bindings\":[{\"bindingIdentifier\":\"move forward\",\"controlName\":\"Vertical\",\"isAxis\":false,\"inputName\":\"i\",\"multiplier\":1.0,\"isTriggerLike\":false}]}");
        PlayerPrefs.Save();
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal(0.01f, Time.fixedDeltaTime);
        Assert.Equal(2f, InputSystem.cameraSpeed);

        EngineHost.Hold("i");
        EngineHost.Frame();
        Assert.Equal(1f, InputSystem.GetControl("Vertical"));
        EngineHost.Hold("w", "space");
        EngineHost.Frame();
        // The saved list binds move forward to i, so w no longer moves the marble, while space
        // still gives Cross.
        Assert.Equal(0f, InputSystem.GetControl("Vertical"));
        Assert.Equal(1f, InputSystem.GetControl("Cross"));
    }
}
