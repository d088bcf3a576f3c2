/*
 * Checks how modules are gained and chosen. Touching a module ball runs the get-module animation,
 * which pauses the game, names the module and puts it in the centre slot. The module menu's wedges
 * set the left slot and its control. Part builds empty objects at a local position and is public
 * so other test classes can call it.
 */
using UnityEngine;
using Xunit;

public class ModuleTests : LevelTest
{
    /// <summary>A child object of parent (or a root) at a local position.</summary>
    public static GameObject Part(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject part = new GameObject(name);
        // SetParent with false keeps the local values, so the position set next is relative to the
        // parent, or is a world position when parent is null.
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        return part;
    }

    [Fact]
    public void AModuleBallGivesItsModuleWithTheAnimationAndTheGameGoesOn()
    {
        GameObject ball = GameObject.Find("Module Ball shoot");
        ModuleBox box = null;
        EngineHost.Build(() =>
        {
            GameObject boxObject = Part("Module Box");
            AudioSource hum = boxObject.AddComponent<AudioSource>();
            hum.playOnAwake = false;
            hum.clip = LevelScene.Clip("box", 2f);
            box = boxObject.AddComponent<ModuleBox>();
            box.material1 = LevelScene.Blank("Box 1");
            box.material2 = LevelScene.Blank("Box 2");
            box.color = Color.green;
            // Four sphere fields share each of the two child transforms.
            box.sphere3 = box.sphere4 = box.sphere5 = box.sphere6 = Part("Spheres", boxObject.transform).transform;
            box.sphere7 = box.sphere9 = box.sphere10 = box.sphere11 = Part("Spheres 2", boxObject.transform).transform;
            box.identifier = "module_box";
            GameObject button = Part("Box Button", null, new Vector3(0.8f, 0.1f, 0));
            button.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 2);
            button.AddComponent<ModuleBoxButton>().box = box;
        });
        // Rolling right onto the button at x = 0.8 lights the box in its colour, plays its hum,
        // and makes Save return "True".
        Press(25, "d");
        Assert.Equal(Color.green, box.material1.GetColor("_EmissionColor"));
        Assert.True(box.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("True", box.Save());

        EngineHost.Hold("a");
        // Rolls left, for at most 120 frames, until the game pauses on reaching the module ball.
        // Once paused, gamePauseEnabled is off.
        for (int i = 0; i < 120 && !OverlayCamera.gameIsPaused; i++)
        {
            EngineHost.Frame();
        }
        EngineHost.Hold();
        Assert.True(OverlayCamera.gameIsPaused);
        Assert.False(OverlayCamera.gamePauseEnabled);
        GetModuleAnimation gma = Object.FindObjectOfType<GetModuleAnimation>();
        Assert.Equal("shoot", gma.moduleText.text);
        Assert.Equal("Module shoot(Clone)", gma.panels[2].GetComponentInChildren<MeshRenderer>().name);
        Assert.True(ModuleLists.HasModule("shoot"));
        Assert.False(ball.activeSelf);
        Vector3 held = body.position;
        // Pressing 1 during the animation keeps the game paused, and the body does not move for 60
        // frames. After 125 more frames the pause ends, shoot is the centre module, and the ball
        // object is destroyed.
        Press(2, "1");
        EngineHost.Frames(2);
        Assert.True(OverlayCamera.gameIsPaused);
        EngineHost.Frames(60);
        Assert.Equal(held, body.position);

        EngineHost.Frames(125);
        Assert.False(OverlayCamera.gameIsPaused);
        Assert.False(gma.gameObject.activeSelf);
        Assert.Equal("shoot", Object.FindObjectOfType<ModuleLists>().GetCenterModule().name);
        EngineHost.Frames(10);
        Assert.True(ball == null);
        Assert.NotEqual(held, body.position);
    }

    [Fact]
    public void TheModuleMenuPutsTheChosenModuleOnTheSlotsControl()
    {
        ModuleLists.GiveModule("shadow");
        ModuleMenu menu = Object.FindObjectOfType<ModuleMenu>();
        // Holding 1 opens the menu paused, with seven wedges of which two are active, and the name
        // shows jump.
        Press(2, "1");
        EngineHost.Hold("1");
        EngineHost.Frame();
        Assert.True(OverlayCamera.gameIsPaused);
        ModuleWedge[] wedges = menu.GetComponentsInChildren<ModuleWedge>(true);
        Assert.Equal(7, wedges.Length);
        Assert.Equal(2, menu.GetComponentsInChildren<ModuleWedge>().Length);
        Assert.Equal("jump", menu.moduleName.text);
        Assert.NotEqual(Vector3.zero, wedges[0].GetComponent<MeshFilter>().mesh.vertices[1]);

        //Down and left points at the fifth of seven wedges: shadow
        Press(5, "1", "down", "left");
        Assert.Equal("shadow", menu.moduleName.text);
        Assert.Equal("shadow", menu.lists.GetLeftModule().name);
        // The choice is also saved under :ModuleLeft, and after closing, every wedge is destroyed.
        Assert.Equal("shadow", SaveSystem.GetString(":ModuleLeft"));
        EngineHost.Frames(2);
        Assert.False(OverlayCamera.gameIsPaused);
        Assert.False(menu.moduleImage.enabled);
        Assert.True(wedges[0] == null);
        Assert.Empty(menu.GetComponentsInChildren<ModuleWedge>(true));

        // With shadow on the left slot, holding space gives shadow control 1 and jump 0.
        EngineHost.Hold("space");
        EngineHost.Frame();
        Assert.Equal(1f, ModuleLists.GetControl("shadow"));
        Assert.Equal(0f, ModuleLists.GetControl("jump"));
        EngineHost.Hold();

        //A wedge of a module not found cannot be picked: up points at shoot, first of the centre menu
        Press(5, "2", "up");
        // Picking that wedge leaves both the centre module name and the shown name as empty
        // strings.
        Assert.Equal("", menu.lists.GetCenterModule().name);
        Assert.Equal("", menu.moduleName.text);
    }
}
