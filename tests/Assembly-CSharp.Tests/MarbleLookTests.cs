/*
 * Drives the level's marble with input and engine frames and checks how it looks. A jump tints the
 * colour control and pushes the shell panels outward, and both settle back afterwards. Aiming with
 * the shoot module in a slot scales the gun open. Camera helper components react to where the
 * marble sits, and a set-normal trigger redirects the jump. Each test uses the marble and body
 * inherited from LevelTest and reads state only after the frames that produce it.
 */
using UnityEngine;
using Xunit;

public class MarbleLookTests : LevelTest
{
    [Fact]
    public void AJumpFlashesAndKicksTheShellAndAimingOpensTheGun()
    {
        MarbleColor color = marble.colorControl;
        Color baseColor = marble.GetBaseColor();
        // Before any input the current colour equals the base colour, so the later return to it
        // after 90 frames shows that the flash fades back rather than settling on some other tint.
        Assert.Equal(baseColor, color.currentColor);
        Press(2, "space");
        // The green channel is compared to one decimal place, so any value that rounds to 0.6
        // passes. The next three asserts require the emission, light and outline to carry that
        // same colour in the same frame.
        Assert.Equal(0.6f, color.currentColor.g, 1);
        Assert.Equal(color.currentColor, color.material.GetColor("_EmissionColor"));
        Assert.Equal(color.currentColor, color.light.color);
        Assert.Equal(color.currentColor, marble.outline.OutlineColor);
        // Contains needs at least one panel moved more than 0.05 from its rest spot, while the
        // later All needs every panel back exactly at zero.
        Assert.Contains(marble.panels, panel => panel.transform.localPosition.magnitude > 0.05f);
        EngineHost.Frames(90);
        Assert.Equal(baseColor, color.currentColor);
        Assert.All(marble.panels, panel => Assert.Equal(Vector3.zero, panel.transform.localPosition));

        // The module is both given and placed in slot 0 before the mouse 1 press, so the gun
        // responds to that press.
        ModuleLists.GiveModule("shoot");
        Object.FindObjectOfType<ModuleLists>().SetModule(0, "shoot");
        Press(70, "mouse 1");
        Assert.Equal(1f, marble.gun.transform.localScale.z);
        // While aiming, the target colour is (0.4, 1, 0), and the gun's z scale is back to 0
        // within 70 frames after the press ends.
        Assert.Equal(new Color(0.4f, 1, 0), color.targetColor);
        EngineHost.Frames(70);
        Assert.Equal(0f, marble.gun.transform.localScale.z);
    }

    [Fact]
    public void CameraHelpersPushTheCameraBackClipFarThingsAndShowWhereTheMarbleLands()
    {
        // Every helper is made before any frame runs, with the marble still at its start. The
        // first checks therefore show each helper's state there: camera back, both outlines on,
        // pylon hidden, far clip forced to 3000 and landing dot fully transparent while grounded.
        GameObject back = new GameObject("Back Zone");
        back.AddComponent<BoxCollider>().isTrigger = true;
        back.AddComponent<CameraBackTrigger>();
        GameObject watched = new GameObject("Watched");
        Outline outline = watched.AddComponent<Outline>();
        watched.AddComponent<OutlineWhenBack>();
        GameObject pylon = new GameObject("Pylon");
        // The pylon stands 150 ahead on z. Its renderer is off while the marble is at the start
        // and back on once the body moves to z = 70.
        pylon.transform.position = new Vector3(0, 0, 150);
        Renderer pylonRenderer = Painted(pylon);
        pylon.AddComponent<PylonClip>();
        new GameObject("Draw Distance").AddComponent<ForceCameraDrawDistance>().drawDistance = 3000;
        GameObject indicator = new GameObject("Landing Indicator");
        Renderer dot = Painted(indicator);
        indicator.AddComponent<LandingIndicator>().marble = marble.transform;

        EngineHost.Frames(5);
        Assert.True(marble.camera.IsBack());
        Assert.True(outline.enabled && marble.outline.enabled);
        Assert.False(pylonRenderer.enabled);
        Assert.Equal(3000, Camera.main.farClipPlane);
        Assert.Equal(0f, dot.material.color.a);

        // Moving the body to z = 70, away from the start, takes the camera out of its back state,
        // and both outlines switch off together.
        body.position = new Vector3(0, 0.3f, 70);
        EngineHost.Frames(10);
        Assert.False(marble.camera.IsBack());
        Assert.False(outline.enabled || marble.outline.enabled);
        Assert.True(pylonRenderer.enabled);

        // At 4.5 above the floor with zero velocity, one frame puts the indicator straight below
        // at y = 0.01 with x and z kept. The dot's alpha is then between 0.4 and 0.8, where on the
        // ground it was 0.
        body.position = new Vector3(2, 4.5f, 70);
        body.velocity = Vector3.zero;
        EngineHost.Frame();
        Assert.Equal(new Vector3(2, 0.01f, 70), indicator.transform.position);
        Assert.InRange(dot.material.color.a, 0.4f, 0.8f);
    }

    [Fact]
    public void ASetNormalTriggerTurnsTheJump()
    {
        // This trigger sits at the marble's start height with normal Vector3.right. After two
        // frames inside it, a jump sends the body along +x faster than 5 and upward slower than 1,
        // so the jump follows the trigger's normal instead of up.
        GameObject slope = new GameObject("Slope Zone");
        slope.transform.position = new Vector3(0, 0.3f, 0);
        slope.AddComponent<BoxCollider>().isTrigger = true;
        slope.AddComponent<SetNormalTrigger>().normal = Vector3.right;
        EngineHost.Frames(2);
        Press(2, "space");
        Assert.True(body.velocity.x > 5f);
        Assert.True(body.velocity.y < 1f);
    }
}
