/*
 * Starts the title scene and drives it with simulated keys and mouse clicks. Space goes through
 * the loading scene to the level. The Play button loads the level, the Quit button sets
 * EngineHost.hasQuit, and the logo's layers change over time. Hold with a key presses it, and a
 * later Hold() with no keys releases it. The level loads on the frame after that release.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests : EngineTest
{
    [Fact]
    public void SpaceOnTheTitleReachesTheLevelThroughTheLoadingScene()
    {
        Scenes.Register();
        EngineHost.StartScene(Scenes.title);
        EngineHost.Frames(10);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        EngineHost.Hold("space");
        EngineHost.Frame();
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

        EngineHost.Hold();
        Text text = Object.FindObjectOfType<LoadingScreen>().GetComponent<Text>();
        EngineHost.Frame();
        Assert.Equal("please wait", text.text);
        // The loading scene has already shown its text and moved on within one frame, and a
        // SaveSystem exists in the level.
        Assert.Equal("splitcomplex", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<SaveSystem>());
    }

    [Fact]
    public void ClickingADemoMenuButtonLoadsItsLevel()
    {
        Scenes.Register();
        EngineHost.StartScene(Scenes.title);
        EngineHost.Frame();
        EngineHost.SetMousePosition(ScreenPointOf("Play"));

        EngineHost.Hold("mouse 0");
        EngineHost.Frame();
        // While the mouse button is still held, the title stays active. The level loads only after
        // the release.
        Assert.Equal(Scenes.title, SceneManager.GetActiveScene().name);
        EngineHost.Hold();
        EngineHost.Frame();

        Assert.Equal("splitcomplex", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheQuitButtonQuitsAndTheLogoOpensOverTime()
    {
        Scenes.Register();
        EngineHost.StartScene(Scenes.title);
        AnimatedLogoController logo = Object.FindObjectOfType<AnimatedLogoController>();
        EngineHost.Frames(60);
        Assert.False(logo.layer3.enabled);
        EngineHost.Frames(360);
        Assert.True(logo.layer3.enabled);
        Assert.Equal(Vector3.one, logo.layer2c.transform.localScale);

        EngineHost.SetMousePosition(ScreenPointOf("Quit"));
        EngineHost.Hold("mouse 0");
        EngineHost.Frame();
        EngineHost.Hold();
        EngineHost.Frame();
        Assert.True(EngineHost.hasQuit);
    }

    /// <summary>
    /// Projects a button's world position to screen pixels through the perspective camera. For
    /// example, a button straight ahead of the camera (local x and y of 0) maps to the screen
    /// centre. Points behind the camera, where local z is 0 or less, give meaningless results.
    /// </summary>
    private static Vector3 ScreenPointOf(string button)
    {
        Camera camera = Camera.main;
        Vector3 local = camera.transform.InverseTransformPoint(GameObject.Find(button).transform.position);
        float tanHalf = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2);
        float width = Screen.currentResolution.width, height = Screen.currentResolution.height;
        // The x value is divided by the aspect ratio, width over height, because the field of view
        // is vertical. Each value in -1 to 1 is then mapped to 0 to the full size.
        return new Vector3((local.x / local.z / tanHalf / (width / height) + 1) * width / 2, (local.y / local.z / tanHalf + 1) * height / 2, 0);
    }
}
