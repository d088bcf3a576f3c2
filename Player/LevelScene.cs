// The first level, "splitcomplex", as the game puts a level together: its managers first, then the
// main camera, the overlay with the HUD and the pause menu, the marble with its powers, a floor to
// roll on and the music. There is no art: renderers get blank materials and sounds are silent clips
// of a set length.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class LevelScene
{
    public static readonly string[] controlNames =
    {
        "Vertical", "Horizontal", "Pitch", "Yaw", "Cross", "Square", "Triangle", "Circle", "DLeft", "DDown", "DRight", "Pause"
    };

    //The twelve modules in the order of their bits in the save file; the centre ones take the alt control
    public static readonly string[] moduleNames =
    {
        "jump", "blast", "glue", "pause", "shadow", "rocket", "bubble", "shoot", "grapple", "teleport", "glider", "ethereal"
    };

    //The level music's layers, calm to hype, as VelocityBasedMusic picks them by the marble's speed
    public static readonly string[] musicLayers = { "calm", "gentle", "intense", "hype" };

    public static void Build()
    {
        new GameObject("Save System").AddComponent<SaveSystem>();
        InputSystem input = new GameObject("Input System").AddComponent<InputSystem>();
        input.controls = new List<InputSystem.Control>();
        foreach (string name in controlNames)
        {
            input.controls.Add(new InputSystem.Control { name = name });
        }
        new GameObject("GSI System").AddComponent<GSISystem>();
        MarbleUpgrades upgrades = new GameObject("Marble Upgrades").AddComponent<MarbleUpgrades>();
        upgrades.identifier = "MarbleUpgrades";
        upgrades.selfUpgrades = new bool[6];
        upgrades.moduleUpgrades = new bool[12];
        GameObject menuSounds = new GameObject("Menu Sounds");
        menuSounds.AddComponent<AudioSource>().playOnAwake = false;
        menuSounds.AddComponent<MenuSounds>();

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AudioSource>().playOnAwake = false;
        MarbleCamera marbleCamera = cameraObject.AddComponent<MarbleCamera>();

        OverlayCamera overlayCamera = BuildOverlay(cameraObject.transform, marbleCamera);
        MarbleControl marble = BuildMarble(marbleCamera);
        marbleCamera.marble = marble;
        overlayCamera.pauseMenu.marbleModel = marble.marbleModel;

        GameObject floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        floor.AddComponent<MeshRenderer>().sharedMaterial = Blank("Floor");
        floor.AddComponent<SonicSurface>().material = Surface("Concrete");

        GameObject spawn = new GameObject("Spawn Point");
        spawn.transform.position = new Vector3(0, 0.3f, 0);
        spawn.AddComponent<DefaultSpawnPoint>();

        GameObject music = new GameObject("Music");
        VerticalMixingLoopPoints vmlp = music.AddComponent<VerticalMixingLoopPoints>();
        vmlp.startSample = 44100 * 4;
        vmlp.endSample = 44100 * 68;
        vmlp.fadeTime = 2;
        vmlp.sources = new AudioSource[musicLayers.Length];
        for (int i = 0; i < musicLayers.Length; i++)
        {
            vmlp.sources[i] = Child(music.transform, musicLayers[i]).AddComponent<AudioSource>();
            vmlp.sources[i].clip = Clip(musicLayers[i], 72);
            vmlp.sources[i].loop = true;
        }
        VelocityBasedMusic velocityMusic = music.AddComponent<VelocityBasedMusic>();
        velocityMusic.marble = marble.transform;
        velocityMusic.vmlp = vmlp;
    }

    /// <summary>The line Player prints: the marble, its temperature, the pause menu, the ion count and the loudest music layer.</summary>
    public static string Describe()
    {
        MarbleControl marble = Object.FindObjectOfType<MarbleControl>();
        if (marble == null)
        {
            marble = FindInactive<MarbleControl>();
        }
        Vector3 p = marble.transform.position;
        Vector3 v = marble.GetComponent<Rigidbody>().velocity;
        string menu = OverlayCamera.currentMenu == null ? "-" : OverlayCamera.currentMenu.options[OverlayCamera.currentMenu.selectedIndex].GetComponent<Text>().text;
        AudioSource loudest = null;
        foreach (AudioSource layer in Object.FindObjectOfType<VerticalMixingLoopPoints>().sources)
        {
            if (loudest == null || layer.volume > loudest.volume)
            {
                loudest = layer;
            }
        }
        return string.Format("marble ({0:0.00}, {1:0.00}, {2:0.00}) v ({3:0.00}, {4:0.00}, {5:0.00}) temp {6:0.00}  paused {7}  menu {8}  ions {9}  music {10} {11:0.00} at {12:0.0}s",
            p.x, p.y, p.z, v.x, v.y, v.z, MarbleTemperature.GetTemperature(), OverlayCamera.gameIsPaused ? "yes" : "no", menu, Object.FindObjectOfType<CellCounter>().total,
            loudest.name, loudest.volume, loudest.time);
    }

    private static T FindInactive<T>()
    {
        List<GameObject> roots = new List<GameObject>();
        SceneManager.GetActiveScene().GetRootGameObjects(roots);
        foreach (GameObject root in roots)
        {
            T[] found = root.GetComponentsInChildren<T>(true);
            if (found.Length > 0)
            {
                return found[0];
            }
        }
        return default(T);
    }

    private static OverlayCamera BuildOverlay(Transform mainCamera, MarbleCamera marbleCamera)
    {
        GameObject overlayObject = Child(mainCamera, "Overlay Camera");
        Camera overlay = overlayObject.AddComponent<Camera>();
        OverlayCamera overlayCamera = overlayObject.AddComponent<OverlayCamera>();
        overlayCamera.mixer = new AudioMixer();
        overlayCamera.fadeMaterial = Blank("Fade");
        overlayCamera.background = Child(overlayObject.transform, "Background").AddComponent<MeshRenderer>();
        overlayCamera.background2 = Child(overlayObject.transform, "Background 2").AddComponent<MeshRenderer>();
        marbleCamera.overlayCamera = overlay;

        GameObject hud = Child(overlayObject.transform, "HUD");
        marbleCamera.hud = hud;
        hud.transform.localPosition = new Vector3(0, 0, 1);
        hud.transform.localScale = Vector3.one * 0.0005f;
        marbleCamera.portalOverlay = Child(hud.transform, "Portal Overlay");
        marbleCamera.portalSwitchText = Child(marbleCamera.portalOverlay.transform, "Portal Switch");
        marbleCamera.portalText = Child(marbleCamera.portalOverlay.transform, "Portal Name").AddComponent<Text>();
        marbleCamera.levelCompleteName = Child(hud.transform, "Level Complete Name").AddComponent<Text>();
        marbleCamera.levelCompleteInfo = Child(hud.transform, "Level Complete Info").AddComponent<Text>();

        GameObject counterObject = Child(hud.transform, "Cell Counter");
        counterObject.transform.localPosition = new Vector3(1700, 900, 0);
        counterObject.AddComponent<Text>().text = "0000";
        CellCounter counter = counterObject.AddComponent<CellCounter>();
        counter.cellTextPrefab = EngineHost.Prefab("Cell Text", prefab =>
        {
            prefab.AddComponent<Text>();
            prefab.AddComponent<AddCellsToCounter>();
        });

        GameObject gaugeObject = Child(hud.transform, "Temperature Gauge");
        TemperatureGauge gauge = gaugeObject.AddComponent<TemperatureGauge>();
        gauge.gauge = Child(gaugeObject.transform, "Gauge");
        gauge.rect = Child(gauge.gauge.transform, "Rect").transform;
        gauge.semi = Child(gauge.gauge.transform, "Semi").transform;
        gauge.mat1 = Blank("Gauge 1");
        gauge.mat2 = Blank("Gauge 2");
        gauge.text = Child(gauge.gauge.transform, "Gauge Text").AddComponent<Text>();

        ModuleLists modules = Child(hud.transform, "Module Lists").AddComponent<ModuleLists>();
        modules.identifier = "ModuleLists";
        modules.minimumModules = 1;
        modules.maximumModules = 4095;
        modules.allModules = new ModuleLists.ModuleData[moduleNames.Length];
        for (int i = 0; i < moduleNames.Length; i++)
        {
            modules.allModules[i] = new ModuleLists.ModuleData
            {
                name = moduleNames[i],
                displayName = moduleNames[i],
                color = Color.white,
                isCenter = i >= 7,
                moduleMaterial = Blank(moduleNames[i]),
                menuPosition = i
            };
        }
        modules.moduleLeftImage = Child(hud.transform, "Module Left").AddComponent<Image>();
        modules.moduleCenterImage = Child(hud.transform, "Module Center").AddComponent<Image>();
        modules.moduleRightImage = Child(hud.transform, "Module Right").AddComponent<Image>();
        modules.moduleCenterLeftImage = Child(hud.transform, "Module Center Left").AddComponent<Image>();
        modules.moduleCenterRightImage = Child(hud.transform, "Module Center Right").AddComponent<Image>();

        GameObject gmaObject = Child(overlayObject.transform, "Get Module Animation");
        GetModuleAnimation gma = gmaObject.AddComponent<GetModuleAnimation>();
        gma.panels = new Transform[20];
        for (int i = 0; i < gma.panels.Length; i++)
        {
            gma.panels[i] = Child(gmaObject.transform, "Slot " + i).transform;
        }
        gma.moduleText = Child(gmaObject.transform, "Module Text").AddComponent<Text>();
        gmaObject.SetActive(false);
        overlayCamera.getModuleAnimation = gma;

        overlayCamera.pauseMenu = BuildPauseMenu(overlayObject.transform, overlayCamera);
        return overlayCamera;
    }

    private static PauseMenu BuildPauseMenu(Transform overlay, OverlayCamera overlayCamera)
    {
        GameObject pauseObject = Child(overlay, "Pause Menu");
        pauseObject.transform.localPosition = new Vector3(0, 0, 1);
        pauseObject.transform.localScale = Vector3.one * 0.0005f;
        PauseMenu pauseMenu = pauseObject.AddComponent<PauseMenu>();
        pauseMenu.otherMenus = new PauseMenu.OtherMenu[0];

        GameObject menuObject = Child(pauseObject.transform, "Main Menu");
        Menu menu = menuObject.AddComponent<Menu>();
        menu.pauseMenu = pauseMenu;
        menu.selectSound = Clip("select", 0.1f);
        menu.pressSound = Clip("press", 0.1f);
        menu.descriptionText = Child(menuObject.transform, "Description").AddComponent<Text>();
        menu.valueText = Child(menuObject.transform, "Value").AddComponent<Text>();
        menu.leftRightArrows = Child(menuObject.transform, "Arrows").transform;
        Child(menu.leftRightArrows, "Left Arrow").AddComponent<Image>();
        Child(menu.leftRightArrows, "Right Arrow").AddComponent<Image>();
        menu.options = new[]
        {
            Option(menuObject.transform, 0, "resume", "Back to the game.", overlayCamera.Unpause),
            Option(menuObject.transform, 1, "title screen", "Leave the level for the title screen.", () => SceneManager.LoadScene(Scenes.title)),
            Option(menuObject.transform, 2, "quit", "Close the game.", QuitTheGame.QuitGameStatic)
        };
        menuObject.SetActive(false);
        pauseMenu.firstMenu = menu;
        pauseObject.SetActive(false);
        return pauseMenu;
    }

    private static MenuOption Option(Transform menu, int index, string text, string description, UnityEngine.Events.UnityAction call)
    {
        GameObject optionObject = Child(menu, text);
        optionObject.transform.localPosition = new Vector3(0, -525 - 250 * index, 0);
        optionObject.AddComponent<Text>().text = text;
        MenuOption option = optionObject.AddComponent<MenuOption>();
        option.description = description;
        option.callback.AddListener(call);
        return option;
    }

    private static MarbleControl BuildMarble(MarbleCamera marbleCamera)
    {
        GameObject marbleObject = new GameObject("Marble");
        marbleObject.tag = "Player";
        marbleObject.transform.localScale = Vector3.one * 0.4f;
        Rigidbody body = marbleObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.angularDrag = 1.8f;
        marbleObject.AddComponent<SphereCollider>().radius = 0.5f;
        AudioSource rolling = marbleObject.AddComponent<AudioSource>();
        rolling.loop = true;
        rolling.playOnAwake = false;
        marbleObject.AddComponent<CheckCollision>();
        marbleObject.AddComponent<SonicSurface>().material = Surface("Marble");
        Outline outline = marbleObject.AddComponent<Outline>();

        MarbleControl marble = marbleObject.AddComponent<MarbleControl>();
        marble.camera = marbleCamera;
        marble.normalMaterial = new PhysicMaterial();
        marble.oilMaterial = new PhysicMaterial { dynamicFriction = 0.1f };
        marble.glueMaterial = new PhysicMaterial { dynamicFriction = 1f };
        marble.outline = outline;

        GameObject model = Child(marbleObject.transform, "Model");
        MeshRenderer shell = model.AddComponent<MeshRenderer>();
        shell.sharedMaterial = Blank("Marble Shell");
        marble.marbleModel = model;
        marble.panels = new MarblePanel[20];
        for (int i = 0; i < marble.panels.Length; i++)
        {
            marble.panels[i] = Child(model.transform, "Panel " + i).AddComponent<MarblePanel>();
        }
        GameObject gunObject = Child(marble.panels[0].transform, "Gun");
        marble.gun = gunObject.AddComponent<MarbleGun>();
        marble.gun.gunPanel = marble.panels[0];

        GameObject sounds = Child(marbleObject.transform, "Sounds");
        marble.bounceSource = Source(sounds);
        marble.jumpSource = Source(sounds);
        marble.blastSource = Source(sounds);
        marble.hoverSource = Source(sounds);
        marble.gunSource = Source(sounds);
        marble.pauseSource = Source(sounds);
        marble.shadowSource = Source(sounds);
        marble.gliderSource = Source(sounds);
        marble.gliderFlapSource = Source(sounds);
        marble.ethereal1Source = Source(sounds);
        marble.ethereal2Source = Source(sounds);
        marble.etherealTeleSource = Source(sounds);
        marble.tunnelSource = Source(sounds);
        marble.magnetSource = Source(sounds);
        marble.flamethrowerSource = Source(sounds);
        marble.bubbleSource = Source(sounds);
        marble.gunOnSound = Clip("gun on", 0.3f);
        marble.gunOffSound = Clip("gun off", 0.3f);
        marble.blastSound = Clip("blast", 0.5f);
        marble.explodeSound = Clip("explode", 1f);
        marble.glueRoll = Clip("glue roll", 1f);
        marble.glueBounce = Clip("glue bounce", 0.2f);
        marble.glueJump = Clip("glue jump", 0.2f);
        marble.rollingBubble = Clip("bubble roll", 1f);
        marble.bounceBubble = Clip("bubble bounce", 0.2f);
        marble.bubblePopClip = Clip("bubble pop", 0.2f);
        marble.glueStart = Source(sounds);

        GameObject voice = new GameObject("Respawn Voice");
        Source(voice).clip = Clip("respawn voice", 2f);
        marble.respawnVoices = new[] { voice.AddComponent<VoiceOver>() };

        marble.explodingPrefab = EngineHost.Prefab("Exploding Marble", prefab => prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank("Shards"));
        marble.blastSpherePrefab = EngineHost.Prefab("Blast Sphere", prefab =>
        {
            prefab.tag = "MarbleBlast";
            prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank("Blast");
        });
        marble.flamethrower = Child(marbleObject.transform, "Flamethrower").AddComponent<ParticleSystem>();
        marble.etherealEffect = Child(marbleObject.transform, "Ethereal Effect");
        marble.etherealBall = new GameObject("Ethereal Ball");
        marble.shadowDisk = Child(marbleObject.transform, "Shadow Disk").transform;
        marble.shadowLine = Child(marbleObject.transform, "Shadow Line").transform;
        marble.bubbleSphere = Child(marbleObject.transform, "Bubble").transform;
        GameObject lightning = new GameObject("Teleport Lightning");
        lightning.AddComponent<MeshFilter>();
        lightning.AddComponent<MeshRenderer>().sharedMaterial = Blank("Lightning");
        marble.teleLightning = lightning.AddComponent<LightningMeshGeneration>();
        lightning.SetActive(false);

        MarbleColor color = marbleObject.AddComponent<MarbleColor>();
        color.material = shell.material;
        color.light = Child(marbleObject.transform, "Light").AddComponent<Light>();
        color.outline = outline;
        marble.colorControl = color;

        MarbleTemperature temperature = marbleObject.AddComponent<MarbleTemperature>();
        temperature.source = Source(sounds);
        temperature.beep = Clip("beep", 0.2f);
        temperature.alarm = Clip("alarm", 0.4f);

        GliderPower glider = marbleObject.AddComponent<GliderPower>();
        glider.leftWing = Child(model.transform, "Left Wing").transform;
        glider.rightWing = Child(model.transform, "Right Wing").transform;

        GrapplePower grapple = marbleObject.AddComponent<GrapplePower>();
        GameObject chain = new GameObject("Grapple Chain");
        grapple.chain = chain.AddComponent<MeshFilter>();
        chain.AddComponent<MeshRenderer>().sharedMaterial = Blank("Chain");
        grapple.hitSource = Source(sounds);
        grapple.rustleSource = Source(sounds);
        grapple.hitSound = Clip("grapple hit", 0.3f);
        grapple.stickPrefab = EngineHost.Prefab("Grapple Stick", prefab =>
        {
            prefab.AddComponent<Rigidbody>().useGravity = false;
            prefab.AddComponent<CapsuleCollider>();
            prefab.AddComponent<CharacterJoint>();
        });

        UpdateGlassPos glass = marbleObject.AddComponent<UpdateGlassPos>();
        glass.glassMaterial = Blank("Force Field");
        glass.clickSource = Source(sounds);
        glass.clickSound = Clip("click", 0.1f);

        marbleObject.AddComponent<IonInventory>();
        return marble;
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private static AudioSource Source(GameObject owner)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        source.playOnAwake = false;
        return source;
    }

    /// <summary>A silent clip of the given length in seconds.</summary>
    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, Mathf.RoundToInt(44100 * seconds), 1, 44100, false);
    }

    /// <summary>A blank material: there is no art.</summary>
    public static Material Blank(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
    }

    private static SonicMaterial Surface(string name)
    {
        SonicMaterial material = ScriptableObject.CreateInstance<SonicMaterial>();
        material.name = name;
        material.rollingSound = Clip(name + " roll", 1f);
        material.bounceSound = Clip(name + " bounce", 0.2f);
        material.jumpSound = Clip(name + " jump", 0.2f);
        return material;
    }
}
