// The scenes of the start, built in code as Unity's scene files would hold them: the title, the
// loading screen and the first level. Each builder runs when SceneManager loads its scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const string title = "title";
    public const string loading = "LoadingScene";
    public const string firstLevel = "splitcomplex";

    public static void Register()
    {
        //The project's script execution order: the save system loads the level once every other script
        //is awake (the Saveables set themselves up in Awake, then Load restores them)
        EngineHost.SetExecutionOrder(typeof(SaveSystem), 100);
        //and the HUD's ion counter starts from the saved totals once they are loaded
        EngineHost.SetExecutionOrder(typeof(SetInitialIonCounter), 200);
        //the pause overlay resets the game's state before InputSystem reads the saved game speed into it
        EngineHost.SetExecutionOrder(typeof(OverlayCamera), -100);
        EngineHost.RegisterScene(title, BuildTitle);
        EngineHost.RegisterScene(loading, BuildLoading);
        EngineHost.RegisterScene(firstLevel, LevelScene.Build);
    }

    /// <summary>The state of the active scene, for the line Player prints after each step.</summary>
    public static string Describe()
    {
        switch (SceneManager.GetActiveScene().name)
        {
            case title:
                AnimatedLogoController logo = Object.FindObjectOfType<AnimatedLogoController>();
                return "logo " + (logo.layer3.enabled ? "shown" : "opening") + "  cursor " + Cursor.lockState;
            case loading:
                return "text \"" + Object.FindObjectOfType<LoadingScreen>().GetComponent<Text>().text + "\"";
            case firstLevel:
                return LevelScene.Describe();
            default:
                return "";
        }
    }

    private static void BuildTitle()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject logo = new GameObject("Logo");
        AnimatedLogoController controller = logo.AddComponent<AnimatedLogoController>();
        controller.layer0 = LogoLayer(logo, "layer0");
        controller.layer1 = LogoLayer(logo, "layer1");
        controller.layer2l = LogoLayer(logo, "layer2l");
        controller.layer2c = LogoLayer(logo, "layer2c");
        controller.layer2r = LogoLayer(logo, "layer2r");
        controller.layer3 = LogoLayer(logo, "layer3");
        controller.layer4 = LogoLayer(logo, "layer4");
        controller.layer5 = LogoLayer(logo, "layer5");
        controller.layer6 = LogoLayer(logo, "layer6");
        controller.layer7 = LogoLayer(logo, "layer7");
        logo.transform.position = new Vector3(0, 1.5f, 0);

        new GameObject("Press Space").AddComponent<PressSpaceToLoad>().sceneToLoad = new SceneReference("Assets/Scenes/" + firstLevel + ".unity");

        CustomCursor cursor = new GameObject("Cursor").AddComponent<CustomCursor>();
        cursor.cursor = new Texture2D(32, 32);
        cursor.lockCursor = false;

        DemoMenu menu = new GameObject("Demo Menu").AddComponent<DemoMenu>();
        menu.levels = new[] { new SceneReference("Assets/Scenes/" + firstLevel + ".unity") };
        MenuButton(menu.transform, "Play", new Vector3(0, -1.5f, 0)).callback.AddListener(() => menu.PlayButton(0));
        MenuButton(menu.transform, "Quit", new Vector3(0, -3, 0)).callback.AddListener(menu.QuitButton);
    }

    private static Renderer LogoLayer(GameObject logo, string name)
    {
        GameObject layer = new GameObject(name);
        layer.transform.SetParent(logo.transform, false);
        MeshRenderer renderer = layer.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Logo Layer"));
        return renderer;
    }

    private static MainMenuButton MenuButton(Transform menu, string name, Vector3 position)
    {
        GameObject button = new GameObject(name);
        button.transform.SetParent(menu, false);
        button.transform.position = position;
        button.AddComponent<BoxCollider>().size = new Vector3(4, 1, 0.2f);
        button.AddComponent<MeshRenderer>();
        return button.AddComponent<MainMenuButton>();
    }

    private static void BuildLoading()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject text = new GameObject("Loading Text");
        text.AddComponent<Text>();
        text.AddComponent<LoadingScreen>().topObject = text;
    }
}
