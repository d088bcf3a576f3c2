/*
 * Rebinds keys and picks gamepad configs through the controls page of the settings menu, checking
 * the saved PlayerPrefs, the marble's jump and the portal prompts. Gamepad configs come from a
 * GamepadConfigs folder under the data path. A file that fails to parse can still be selected
 * without an exception being logged, and the key editor refuses joystick keys.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class KeyBindingTests : SettingsTest
{
    [Fact]
    public void ABindingEditorTakesTheNextKeyAndTheControlAnswersToIt()
    {
        CorrectPortalPrompts prompts = ShowPortalPrompts();
        Assert.Equal(" = space", prompts.aux1.text);
        Assert.Equal(" = left click", prompts.aux3.text);

        OpenPage("controls");
        Select("auxiliary 1");
        Assert.Equal("space", Value());
        // Space on a binding opens its editor, and ten frames pass before the new key is tapped.
        Tap("space");
        Assert.Equal("<press a key>", Value());
        EngineHost.Frames(10);
        Tap("j");
        Assert.Equal("j", Value());
        // The new key is stored in the KeyboardBindings JSON under the Cross control.
        Assert.Contains("\"bindingIdentifier\":\"auxiliary 1\",\"controlName\":\"Cross\",\"isAxis\":false,\"inputName\":\"j\"", PlayerPrefs.GetString("KeyboardBindings", ""));

        Tap("escape");
        EngineHost.Frames(20);
        Press(2, "space");
        // Space no longer jumps, while j does, lifting the marble faster than 5 upward.
        Assert.True(body.velocity.y < 1f);
        Press(2, "j");
        Assert.True(body.velocity.y > 5f);

        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Equal("j", InputSystem.GetKeyboardBinding("auxiliary 1"));
        // Bindings that were not edited keep their defaults after the reload.
        Assert.Equal("w", InputSystem.GetKeyboardBinding("move forward"));
        Assert.Equal(" = j", ShowPortalPrompts().aux1.text);
    }

    /// <summary>Shows the level's portal overlay, as a portal does, and returns its prompts.</summary>
    private static CorrectPortalPrompts ShowPortalPrompts()
    {
        MarbleCamera camera = Object.FindObjectOfType<MarbleCamera>();
        camera.SetPortalOverlay(true);
        EngineHost.Frame();
        return camera.portalOverlay.GetComponent<CorrectPortalPrompts>();
    }

    [Fact]
    public void AGamepadConfigIsPickedFromTheDataFolderAndItsBindingsAreUsed()
    {
        string folder = Path.Combine(Application.dataPath, "GamepadConfigs");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Pad_One.config"), "{\"bindings\":[{\"bindingIdentifier\":\"jump\",\"controlName\":\"Cross\",\"isAxis\":false,\"inputName\":\"joystick 1 button 1\",\"multiplier\":1,\"isTriggerLike\":false}]}");
        // This is not a .config file, so the list holds only (none) and Pad One, as d from Pad One
        // wraps back to (none).
        File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a config");

        OpenPage("controls");
        Select("gamepad 1");
        Assert.Equal("(none)", Value());
        Tap("d");
        // The underscore in the file name is shown as a space.
        Assert.Equal("Pad One", Value());
        Assert.Equal(Path.Combine(folder, "Pad_One.config"), InputSystem.controllerBindingsFiles[0]);
        // Gamepad 1 is slot 0 of controllerBindingsFiles but uses the key ControllerBindingFile1
        // in PlayerPrefs.
        Assert.Equal(InputSystem.controllerBindingsFiles[0], PlayerPrefs.GetString("ControllerBindingFile1", ""));

        Tap("escape");
        EngineHost.Frames(20);
        Press(2, "joystick 1 button 1");
        Assert.True(body.velocity.y > 5f);

        EngineHost.Frames(60);
        OpenPage("controls");
        Select("gamepad 1");
        Assert.Equal("Pad One", Value());
        Tap("d");
        Assert.Equal("(none)", Value());
        Assert.Null(InputSystem.controllerBindingsFiles[0]);
        Tap("a");
        Assert.Equal("Pad One", Value());
    }

    [Fact]
    public void AnUnreadableConfigLeavesThatGamepadWithoutBindingsAndJoystickKeysCannotBeBound()
    {
        string folder = Path.Combine(Application.dataPath, "GamepadConfigs");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Broken.config"), "{\"bindings\":[{\"bindingIdentifier\":");

        OpenPage("controls");
        Select("gamepad 2");
        Tap("d");
        Assert.Equal("Broken", Value());
        Assert.Equal(Path.Combine(folder, "Broken.config"), InputSystem.controllerBindingsFiles[1]);
        Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("exception"));

        Select("auxiliary 1");
        Tap("space");
        EngineHost.Frames(10);
        // A joystick button is ignored and the editor keeps waiting, while mouse 0 is accepted as
        // left click.
        Tap("joystick 2 button 1");
        Assert.Equal("<press a key>", Value());
        Tap("mouse 0");
        Assert.Equal("left click", Value());

        Tap("escape");
        EngineHost.Frames(20);
        Press(2, "mouse 0");
        Assert.True(body.velocity.y > 5f);
    }

    [Fact]
    public void AnEmptyConfigFolderOffersOnlyNone()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "GamepadConfigs"));
        OpenPage("controls");
        Select("gamepad 1");
        Assert.Equal("(none)", Value());
        Tap("d");
        // With no configs, both directions wrap back to (none).
        Assert.Equal("(none)", Value());
        Tap("a");
        Assert.Equal("(none)", Value());
        Assert.Null(InputSystem.controllerBindingsFiles[0]);
    }
}
