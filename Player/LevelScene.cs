// The first level, "splitcomplex", as the game puts a level together: its managers first, then the
// main camera, the overlay with the HUD and the pause menu with its settings pages, the marble with
// its powers, a floor to roll on and the music. There is no art: renderers get blank materials and
// sounds are silent clips of a set length.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds a playable level entirely from code, then reads its live state back as one line of text.
/// Build creates the managers first, because later steps look them up with FindObjectOfType: the
/// overlay takes the audio mixer, the volume options take the mixer, and the controller page takes
/// ControllerFXSystem. The overlay, HUD and pause menu are built before the marble, so the links
/// from the glue meter, the pause menu and the camera to the marble are set only once BuildMarble
/// returns. Describe finds the marble, the menu, the music, the module slots and the bullets
/// through scene searches. Small helpers (Child, Source, Clip, Blank, Surface) supply every child
/// object, audio source, clip and material.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// The twelve input axes and buttons; Build turns each one into an InputSystem.Control that
    /// carries only its name, in this order.
    /// </summary>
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

    /// <summary>
    /// Runs in a fixed order: singletons, camera, overlay and pause menu, marble, cross-links,
    /// floor, spawn, music, module balls. Moving the manager block lower would make the
    /// FindObjectOfType calls in BuildOverlay and BuildPauseMenu return null.
    /// </summary>
    public static void Build()
    {
        new GameObject("Save System").AddComponent<SaveSystem>();
        InputSystem input = new GameObject("Input System").AddComponent<InputSystem>();
        // The list is replaced instead of appended to, so only the twelve controls below exist
        // when the system starts.
        input.controls = new List<InputSystem.Control>();
        foreach (string name in controlNames)
        {
            input.controls.Add(new InputSystem.Control { name = name });
        }
        new GameObject("GSI System").AddComponent<GSISystem>();
        MarbleUpgrades upgrades = new GameObject("Marble Upgrades").AddComponent<MarbleUpgrades>();
        upgrades.identifier = "MarbleUpgrades";
        // Six self-upgrade flags and twelve module flags; the twelve match the length of
        // moduleNames, and all start false.
        upgrades.selfUpgrades = new bool[6];
        upgrades.moduleUpgrades = new bool[12];
        AudioSettingsSystem audioSettings = new GameObject("Audio Settings").AddComponent<AudioSettingsSystem>();
        audioSettings.mixer = new AudioMixer();
        // These three exposed-parameter names are the same strings the audio page's Volume options
        // pass as volumeName.
        audioSettings.volumes = new[] { "MasterVolume", "MusicVolume", "SoundVolume" };
        GraphicsSettingsSystem graphicsSettings = new GameObject("Graphics Settings").AddComponent<GraphicsSettingsSystem>();
        graphicsSettings.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        // The default is a fresh "high" preset, a separate instance from the "high" entry built
        // later for the quality option.
        graphicsSettings.defaultSettings = Preset("high", 1);
        new GameObject("Controller FX").AddComponent<ControllerFXSystem>();
        GameObject menuSounds = new GameObject("Menu Sounds");
        // Adding the AudioSource before MenuSounds means the source already exists when that
        // component is added.
        menuSounds.AddComponent<AudioSource>().playOnAwake = false;
        menuSounds.AddComponent<MenuSounds>();

        GameObject cameraObject = new GameObject("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks up, so other code can reach this
        // camera without a stored reference.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AudioSource>().playOnAwake = false;
        MarbleCamera marbleCamera = cameraObject.AddComponent<MarbleCamera>();

        // The overlay is built first because it needs marbleCamera. It returns before any marble
        // exists, so its marble links are filled in on the next lines.
        OverlayCamera overlayCamera = BuildOverlay(cameraObject.transform, marbleCamera);
        MarbleControl marble = BuildMarble(marbleCamera);
        marbleCamera.marble = marble;
        // GetComponentInChildren skips inactive objects by default. The glue meter sits under the
        // HUD, which stays active, unlike the pause menu that is switched off.
        overlayCamera.GetComponentInChildren<GlueMeter>().mc = marble;
        overlayCamera.pauseMenu.marbleModel = marble.marbleModel;

        GameObject floor = new GameObject("Floor");
        // A 400×1×400 box centred at y −0.5 spans y −1 to 0. Its top face is the ground plane at y
        // 0, reaching 200 units out in x and z.
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        floor.AddComponent<MeshRenderer>().sharedMaterial = Blank("Floor");
        floor.AddComponent<SonicSurface>().material = Surface("Concrete");

        GameObject spawn = new GameObject("Spawn Point");
        // The marble's world radius is 0.4 × 0.5 = 0.2, so spawning its centre at y 0.3 leaves it
        // 0.1 above the floor.
        spawn.transform.position = new Vector3(0, 0.3f, 0);
        spawn.AddComponent<DefaultSpawnPoint>();

        GameObject music = new GameObject("Music");
        VerticalMixingLoopPoints vmlp = music.AddComponent<VerticalMixingLoopPoints>();
        // Loop points in samples at 44100 per second: start 176400 (4 s) and end 2998800 (68 s).
        // Both lie inside the 72-second clips made below, which hold 3175200 samples.
        vmlp.startSample = 44100 * 4;
        vmlp.endSample = 44100 * 68;
        vmlp.fadeTime = 2;
        // One AudioSource per layer, each on its own child named after the layer. sources[i] lines
        // up with musicLayers[i], so index 0 is "calm" and index 3 is "hype".
        vmlp.sources = new AudioSource[musicLayers.Length];
        for (int i = 0; i < musicLayers.Length; i++)
        {
            vmlp.sources[i] = Child(music.transform, musicLayers[i]).AddComponent<AudioSource>();
            vmlp.sources[i].clip = Clip(musicLayers[i], 72);
            vmlp.sources[i].loop = true;
        }
        VelocityBasedMusic velocityMusic = music.AddComponent<VelocityBasedMusic>();
        // The speed-based picker reads the marble's transform and drives the loop player built
        // just above.
        velocityMusic.marble = marble.transform;
        velocityMusic.vmlp = vmlp;

        //The modules of the level, left of the spawn
        ModuleBall(new Vector3(-3, 0.5f, 0), "shoot", 2);
        // The panel indices 2 and 3 are passed through unchanged to ModuleBall.panelIndex.
        ModuleBall(new Vector3(-6, 0.5f, 0), "shadow", 3);
    }

    /// <summary>
    /// Places a trigger sphere of radius 0.5 at the position. At y 0.5 its lowest point rests on
    /// the floor at y 0. The module prefab is named "Module " plus the module name and has a blank
    /// material with the same name.
    /// </summary>
    private static void ModuleBall(Vector3 position, string moduleName, int panelIndex)
    {
        GameObject ballObject = new GameObject("Module Ball " + moduleName);
        ballObject.transform.position = position;
        ballObject.layer = 9;
        SphereCollider trigger = ballObject.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 0.5f;
        ModuleBall ball = ballObject.AddComponent<ModuleBall>();
        ball.module = EngineHost.Prefab("Module " + moduleName, prefab => prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank(moduleName));
        ball.moduleName = moduleName;
        ball.panelIndex = panelIndex;
    }

    /// <summary>The line Player prints: the marble, its temperature, the pause menu's option and value, the ion count, the loudest music
    /// layer, the modules in the slots (left/centre/right), the module menu and the bullets in flight.</summary>
    public static string Describe()
    {
        // FindObjectOfType sees only active objects. If the marble is switched off, FindInactive
        // walks the scene roots with includeInactive instead.
        MarbleControl marble = Object.FindObjectOfType<MarbleControl>();
        if (marble == null)
        {
            marble = FindInactive<MarbleControl>();
        }
        Vector3 p = marble.transform.position;
        Vector3 v = marble.GetComponent<Rigidbody>().velocity;
        Menu current = OverlayCamera.currentMenu;
        // With a menu open, shows the Text of the selected option. A value in brackets is appended
        // only when the menu's value text is not empty, for example "music volume [80]". With no
        // menu open, shows "-".
        string menu = current == null ? "-" : current.options[current.selectedIndex].GetComponent<Text>().text;
        if (current != null && current.valueText.text != "")
        {
            menu += " [" + current.valueText.text + "]";
        }
        AudioSource loudest = null;
        // Keeps the layer with the highest volume. The comparison is strict, so on a tie the
        // earlier layer wins; volumes 0, 1, 0.5, 1 give "gentle".
        foreach (AudioSource layer in Object.FindObjectOfType<VerticalMixingLoopPoints>().sources)
        {
            if (loudest == null || layer.volume > loudest.volume)
            {
                loudest = layer;
            }
        }
        ModuleLists lists = Object.FindObjectOfType<ModuleLists>();
        // Slot turns an empty module name into "-", so one equipped centre module reads
        // "-/shoot/-".
        string slots = Slot(lists.GetLeftModule()) + "/" + Slot(lists.GetCenterModule()) + "/" + Slot(lists.GetRightModule());
        ModuleMenu moduleMenu = Object.FindObjectOfType<ModuleMenu>();
        string moduleMenuState = moduleMenu.moduleImage.enabled ? "open \"" + moduleMenu.moduleName.text + "\"" : "closed";
        // Counts live objects carrying either component. The plain and teleport bullet prefabs
        // carry ShrinkDestroy and the grapple bullet carries GrappleBullet, so each kind is
        // counted once.
        int bullets = Object.FindObjectsOfType<ShrinkDestroy>().Length + Object.FindObjectsOfType<GrappleBullet>().Length;
        // Positions, velocities and the temperature get two decimals, the loudest layer's volume
        // two, and its playback time one.
        return string.Format("marble ({0:0.00}, {1:0.00}, {2:0.00}) v ({3:0.00}, {4:0.00}, {5:0.00}) temp {6:0.00}  paused {7}  menu {8}  ions {9}  music {10} {11:0.00} at {12:0.0}s  slots {13}  module menu {14}  bullets {15}",
            p.x, p.y, p.z, v.x, v.y, v.z, MarbleTemperature.GetTemperature(), OverlayCamera.gameIsPaused ? "yes" : "no", menu, Object.FindObjectOfType<CellCounter>().total,
            loudest.name, loudest.volume, loudest.time, slots, moduleMenuState, bullets);
    }

    private static string Slot(ModuleLists.ModuleData module)
    {
        return module.name == "" ? "-" : module.name;
    }

    /// <summary>
    /// Searches the active scene's root objects in order and returns the first match found under
    /// any root, inactive ones included. It returns default(T), null for components, when nothing
    /// matches.
    /// </summary>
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
        // The overlay camera is a child of the main camera, so it moves and turns with the main
        // view.
        GameObject overlayObject = Child(mainCamera, "Overlay Camera");
        Camera overlay = overlayObject.AddComponent<Camera>();
        OverlayCamera overlayCamera = overlayObject.AddComponent<OverlayCamera>();
        overlayCamera.mixer = Object.FindObjectOfType<AudioSettingsSystem>().mixer;
        overlayCamera.fadeMaterial = Blank("Fade");
        overlayCamera.background = Child(overlayObject.transform, "Background").AddComponent<MeshRenderer>();
        overlayCamera.background2 = Child(overlayObject.transform, "Background 2").AddComponent<MeshRenderer>();
        // MarbleCamera gets the Camera component itself, not the OverlayCamera script.
        marbleCamera.overlayCamera = overlay;

        GameObject hud = Child(overlayObject.transform, "HUD");
        marbleCamera.hud = hud;
        // The HUD sits one unit in front of the overlay camera and is scaled by 0.0005, so HUD
        // positions are given in large units. The cell counter's (1700, 900) becomes an offset of
        // (0.85, 0.45) in camera space.
        hud.transform.localPosition = new Vector3(0, 0, 1);
        hud.transform.localScale = Vector3.one * 0.0005f;
        marbleCamera.portalOverlay = Child(hud.transform, "Portal Overlay");
        marbleCamera.portalSwitchText = Child(marbleCamera.portalOverlay.transform, "Portal Switch");
        marbleCamera.portalText = Child(marbleCamera.portalOverlay.transform, "Portal Name").AddComponent<Text>();
        CorrectPortalPrompts prompts = marbleCamera.portalOverlay.AddComponent<CorrectPortalPrompts>();
        prompts.aux1 = Child(marbleCamera.portalOverlay.transform, "Auxiliary 1 Prompt").AddComponent<Text>();
        prompts.aux2 = Child(marbleCamera.portalOverlay.transform, "Auxiliary 2 Prompt").AddComponent<Text>();
        prompts.aux3 = Child(marbleCamera.portalOverlay.transform, "Auxiliary 3 Prompt").AddComponent<Text>();
        prompts.aux4 = Child(marbleCamera.portalOverlay.transform, "Auxiliary 4 Prompt").AddComponent<Text>();
        marbleCamera.levelCompleteName = Child(hud.transform, "Level Complete Name").AddComponent<Text>();
        marbleCamera.levelCompleteInfo = Child(hud.transform, "Level Complete Info").AddComponent<Text>();

        GameObject counterObject = Child(hud.transform, "Cell Counter");
        counterObject.transform.localPosition = new Vector3(1700, 900, 0);
        // The Text is added before CellCounter, so the counter starts by showing "0000".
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
        // Rect, Semi and the gauge text are children of the inner Gauge object, not of the
        // component's own object.
        gauge.rect = Child(gauge.gauge.transform, "Rect").transform;
        gauge.semi = Child(gauge.gauge.transform, "Semi").transform;
        gauge.mat1 = Blank("Gauge 1");
        gauge.mat2 = Blank("Gauge 2");
        gauge.text = Child(gauge.gauge.transform, "Gauge Text").AddComponent<Text>();

        ModuleLists modules = Child(hud.transform, "Module Lists").AddComponent<ModuleLists>();
        modules.identifier = "ModuleLists";
        modules.minimumModules = 1;
        // 4095 is 2^12 − 1, the value with all twelve bits set, matching the twelve entries of
        // moduleNames.
        modules.maximumModules = 4095;
        modules.allModules = new ModuleLists.ModuleData[moduleNames.Length];
        for (int i = 0; i < moduleNames.Length; i++)
        {
            // Each module uses its own name as display name and as menu position index. isCenter
            // is true for indices 7 to 11: shoot, grapple, teleport, glider and ethereal.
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

        ModuleMenu moduleMenu = Child(hud.transform, "Module Menu").AddComponent<ModuleMenu>();
        moduleMenu.lists = modules;
        moduleMenu.moduleImage = Child(moduleMenu.transform, "Module Image").AddComponent<Image>();
        moduleMenu.moduleName = Child(moduleMenu.transform, "Module Name").AddComponent<Text>();
        // The same Wedge setup is used twice: once as the prefab the module menu spawns, and once
        // directly on the glue meter object.
        moduleMenu.wedgePrefab = EngineHost.Prefab("Wedge", Wedge);
        GameObject glueMeter = Child(hud.transform, "Glue Meter");
        Wedge(glueMeter);
        glueMeter.AddComponent<GlueMeter>();

        LevelTitle title = Child(hud.transform, "Level Title").AddComponent<LevelTitle>();
        title.levelLogo = Child(title.transform, "Level Logo").AddComponent<Image>();
        title.levelName = Child(title.transform, "Level Name").AddComponent<Text>();
        hud.AddComponent<SetInitialIonCounter>();

        GameObject gmaObject = Child(overlayObject.transform, "Get Module Animation");
        GetModuleAnimation gma = gmaObject.AddComponent<GetModuleAnimation>();
        // Twenty slot children, named "Slot 0" to "Slot 19". The object is switched off
        // afterwards, so the animation does not run at start.
        gma.panels = new Transform[20];
        for (int i = 0; i < gma.panels.Length; i++)
        {
            gma.panels[i] = Child(gmaObject.transform, "Slot " + i).transform;
        }
        gma.moduleText = Child(gmaObject.transform, "Module Text").AddComponent<Text>();
        gmaObject.SetActive(false);
        overlayCamera.getModuleAnimation = gma;

        // The pause menu hangs under the overlay, beside the HUD, not inside it.
        overlayCamera.pauseMenu = BuildPauseMenu(overlayObject.transform, overlayCamera);
        return overlayCamera;
    }

    /// <summary>
    /// Builds the main page first, then fills each settings page. The options list is reused:
    /// ToArray copies it into each menu before Clear empties it for the next page.
    /// </summary>
    private static PauseMenu BuildPauseMenu(Transform overlay, OverlayCamera overlayCamera)
    {
        GameObject pauseObject = Child(overlay, "Pause Menu");
        pauseObject.transform.localPosition = new Vector3(0, 0, 1);
        pauseObject.transform.localScale = Vector3.one * 0.0005f;
        PauseMenu pauseMenu = pauseObject.AddComponent<PauseMenu>();

        // NewMenu leaves every page inactive, and the pause object is switched off at the end, so
        // no page shows until the menu is entered.
        Menu menu = NewMenu(pauseMenu, "Main Menu");
        Menu controls = NewMenu(pauseMenu, "controls");
        Menu graphics = NewMenu(pauseMenu, "graphics");
        Menu confirm = NewMenu(pauseMenu, "keep graphics");
        Menu audio = NewMenu(pauseMenu, "audio");
        Menu game = NewMenu(pauseMenu, "game");
        Menu controller = NewMenu(pauseMenu, "controller");
        Menu credits = NewMenu(pauseMenu, "credits");
        // These six pages get buttons on the main page and entries in otherMenus. The
        // keep-graphics page is left out and is reached only through the graphics page's apply
        // option.
        Menu[] pages = { controls, graphics, audio, game, controller, credits };
        ExtraOption extra = pauseObject.AddComponent<ExtraOption>();
        extra.menu = menu;
        List<MenuOption> options = new List<MenuOption> { Option(menu, "resume", "Back to the game.", overlayCamera.Unpause) };
        // The extra option is created with an empty description and is also stored on ExtraOption,
        // which gets the main menu through extra.menu.
        extra.extraOption = Option(menu, "extra", "", extra.ExtraCallback);
        options.Add(extra.extraOption);
        pauseMenu.otherMenus = new PauseMenu.OtherMenu[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            // menuName takes the page's GameObject name from NewMenu, such as "controls", and the
            // button text uses the same string.
            pauseMenu.otherMenus[i] = new PauseMenu.OtherMenu { menuName = pages[i].name, menu = pages[i] };
            options.Add(Option(menu, pages[i].name, "Change the " + pages[i].name + " settings.", pages[i].EnterMenu));
        }
        options.Add(Option(menu, "title screen", "Leave the level for the title screen.", () => SceneManager.LoadScene(Scenes.title)));
        options.Add(Option(menu, "quit", "Close the game.", QuitTheGame.QuitGameStatic));
        menu.options = options.ToArray();
        pauseMenu.firstMenu = menu;

        //Controls: one binding editor per keyboard binding, the two gamepad configs, the camera speeds
        string[] bindings =
        {
            "move forward", "move backward", "move left", "move right", "turn up", "turn down", "turn left", "turn right",
            "auxiliary 1", "auxiliary 2", "auxiliary 3", "auxiliary 4", "select left", "select center", "select right"
        };
        // The main menu's array was already copied by ToArray, so clearing the list does not touch
        // it.
        options.Clear();
        foreach (string binding in bindings)
        {
            // The option is created without a callback because the BindingEditor must exist before
            // its GrabKey can be added as the listener.
            MenuOption option = Option(controls, binding, "Press a key for " + binding + ".", null);
            BindingEditor editor = option.gameObject.AddComponent<BindingEditor>();
            editor.bindingIdentifier = binding;
            option.callback.AddListener(editor.GrabKey);
            options.Add(option);
        }
        for (int i = 0; i < 2; i++)
        {
            // Produces "gamepad 1" with configIndex 0 and "gamepad 2" with configIndex 1. Pressing
            // either one saves the input system's miscellaneous settings.
            MenuOption option = Option(controls, "gamepad " + (i + 1), "The config file of gamepad " + (i + 1) + ".", () => InputSystem.instance.SaveMiscellaneous());
            option.gameObject.AddComponent<InputConfigAdjustment>().configIndex = i;
            options.Add(option);
        }
        options.Add(Reflected(controls, "camera speed", "InputSystem", "cameraSpeed", () => InputSystem.instance.SaveMiscellaneous()));
        options.Add(Reflected(controls, "mouse sensitivity", "InputSystem", "mouseSensitivity", () => InputSystem.instance.SaveMiscellaneous()));
        controls.options = options.ToArray();

        //Graphics: a preset, the resolution and the brightness, single effects; applying asks to keep them
        QualityAdjustment quality = Option(graphics, "quality", "A preset of the effects.", null).gameObject.AddComponent<QualityAdjustment>();
        // Effect levels 0, 0.5 and 1 all fall on the quarter steps that the bloom and motion blur
        // options use.
        quality.presets = new[] { Preset("low", 0), Preset("medium", 0.5f), Preset("high", 1) };
        graphics.options = new[]
        {
            quality.GetComponent<MenuOption>(),
            Adjusted<ResolutionAdjustment>(graphics, "resolution", "The size of the window."),
            Reflected(graphics, "brightness", "GraphicsSettingsSystem", "brightness", null),
            ShaderOption(graphics, "bloom", "bloom", EventReflectionAdjustment.NumericType.Float),
            ShaderOption(graphics, "motion blur", "motionBlur", EventReflectionAdjustment.NumericType.Float),
            ShaderOption(graphics, "anti-aliasing", "antiAliasing", EventReflectionAdjustment.NumericType.Bool),
            ShaderOption(graphics, "depth of field", "depthOfField", EventReflectionAdjustment.NumericType.Bool),
            Option(graphics, "apply", "Use these settings.", () =>
            {
                // Applying comes first so the new settings are visible while the keep-or-revert
                // page is shown.
                GraphicsSettingsSystem.instance.ApplySettings();
                confirm.EnterMenu();
            })
        };
        MenuOption keep = Option(confirm, "keep", "Keep and save these settings.", () =>
        {
            GraphicsSettingsSystem.instance.SaveSettings();
            confirm.ExitMenu();
        });
        // Both confirm choices exit the page after saving or reverting. TimedMenuOption with timer
        // 10 matches the ten seconds in the revert description.
        MenuOption revert = Option(confirm, "revert", "Go back to the settings before (by itself in 10 seconds).", () =>
        {
            GraphicsSettingsSystem.instance.RevertSettings();
            confirm.ExitMenu();
        });
        revert.gameObject.AddComponent<TimedMenuOption>().timer = 10;
        confirm.options = new[] { keep, revert };

        // The descriptions become "The loudness of master.", "…music." and "…sound." because
        // Volume strips " volume" from the label.
        audio.options = new[] { Volume(audio, "master volume", "MasterVolume"), Volume(audio, "music volume", "MusicVolume"), Volume(audio, "sound volume", "SoundVolume") };

        EventAdjustment invincibility = Option(game, "invincibility", "Never die.", null).gameObject.AddComponent<EventAdjustment>();
        // The marble is built only after the pause menu, so each listener looks it up when it
        // fires. Using FindInactive means it is still found if the marble object is switched off.
        invincibility.leftEvent.AddListener(() => FindInactive<MarbleControl>().TurnOffInvincibility());
        invincibility.rightEvent.AddListener(() => FindInactive<MarbleControl>().TurnOnInvincibility());
        invincibility.valueEvent.AddListener(() => FindInactive<MarbleControl>().SendInvincibilityMessage());
        game.options = new[]
        {
            Adjusted<TimescaleAdjustment>(game, "game speed", "How fast the game runs."),
            Adjusted<TimestepAdjustment>(game, "physics steps", "Physics steps a second."),
            invincibility.GetComponent<MenuOption>()
        };

        // ControllerFXSystem must already exist from Build; its save method and its object are
        // passed into the reflected options below.
        ControllerFXSystem fx = Object.FindObjectOfType<ControllerFXSystem>();
        controller.options = new[]
        {
            Adjusted<DS4ControllerAdjustment>(controller, "controller", "The controller that lights up and rumbles."),
            Reflected(controller, "rumble", "ControllerFXSystem", "vibrationPower", fx.SaveControllerFXSettings, fx.gameObject),
            Reflected(controller, "keyboard lights", "ControllerFXSystem", "enableWooting", fx.SaveControllerFXSettings, fx.gameObject)
        };

        MenuCredits rollingCredits = credits.gameObject.AddComponent<MenuCredits>();
        rollingCredits.pm = pauseMenu;
        // The credits text starts inactive; MenuCredits gets the pause menu through pm.
        rollingCredits.credits = Child(credits.transform, "Credits").transform;
        rollingCredits.credits.gameObject.AddComponent<Text>().text = "a marble game";
        rollingCredits.credits.gameObject.SetActive(false);
        credits.options = new[] { Option(credits, "back", "Back to the menu.", credits.ExitMenu) };

        // Switched off only after every page and option exists, so the whole menu starts hidden.
        pauseObject.SetActive(false);
        return pauseMenu;
    }

    /// <summary>
    /// Each page gets 0.1-second select and press clips, a description and value Text, and an
    /// arrows holder with left and right images. The page is returned inactive.
    /// </summary>
    public static Menu NewMenu(PauseMenu pauseMenu, string name)
    {
        GameObject menuObject = Child(pauseMenu.transform, name);
        Menu menu = menuObject.AddComponent<Menu>();
        menu.pauseMenu = pauseMenu;
        menu.selectSound = Clip("select", 0.1f);
        menu.pressSound = Clip("press", 0.1f);
        menu.descriptionText = Child(menuObject.transform, "Description").AddComponent<Text>();
        menu.valueText = Child(menuObject.transform, "Value").AddComponent<Text>();
        menu.leftRightArrows = Child(menuObject.transform, "Arrows").transform;
        Child(menu.leftRightArrows, "Left Arrow").AddComponent<Image>();
        Child(menu.leftRightArrows, "Right Arrow").AddComponent<Image>();
        menuObject.SetActive(false);
        return menu;
    }

    public static MenuOption Option(Menu menu, string text, string description, UnityEngine.Events.UnityAction call)
    {
        // Counts existing options, including inactive ones. Without the true flag, options under
        // an inactive page would not be counted and every option would get index 0. The main
        // menu's resume option lands at y −525, extra at −775, and quit, the tenth, at −2775.
        int index = menu.GetComponentsInChildren<MenuOption>(true).Length;
        GameObject optionObject = Child(menu.transform, text);
        optionObject.transform.localPosition = new Vector3(0, -525 - 250 * index, 0);
        optionObject.AddComponent<Text>().text = text;
        MenuOption option = optionObject.AddComponent<MenuOption>();
        option.description = description;
        // A null callback adds no listener, so options driven by an added component do nothing on
        // press unless a listener is added later, as the binding editors do.
        if (call != null)
        {
            option.callback.AddListener(call);
        }
        return option;
    }

    /// <summary>
    /// Adds the given adjustment component to a plain option; that component supplies the option's
    /// behaviour, and no press callback is set.
    /// </summary>
    private static MenuOption Adjusted<T>(Menu menu, string text, string description) where T : Component
    {
        MenuOption option = Option(menu, text, description, null);
        option.gameObject.AddComponent<T>();
        return option;
    }

    //An option that steps a public field found by name: static on a type, or on a component of an object
    private static MenuOption Reflected(Menu menu, string text, string type, string field, UnityEngine.Events.UnityAction call, GameObject owner = null)
    {
        MenuOption option = Option(menu, text, "Left and right change the " + text + ".", call);
        ReflectionAdjustment adjustment = option.gameObject.AddComponent<ReflectionAdjustment>();
        // A null owner switches the adjustment to look up a static field on the type named by
        // componentName.
        adjustment.componentIsGlobalType = owner == null;
        adjustment.referenceObject = owner;
        adjustment.componentName = type;
        adjustment.fieldName = field;
        // Only the keyboard-lights field is treated as a switch with off and on labels. Every
        // other reflected field is a float stepped by 0.25 up to 4, so sixteen right presses cover
        // 0 to 4.
        bool isBool = field == "enableWooting";
        adjustment.numericType = isBool ? ReflectionAdjustment.NumericType.Bool : ReflectionAdjustment.NumericType.Float;
        adjustment.valueNames = isBool ? new[] { "off", "on" } : new string[0];
        adjustment.increment = 0.25f;
        adjustment.hasMinimum = adjustment.hasMaximum = true;
        adjustment.maximumValue = 4;
        return option;
    }

    //An option that steps one field of the shader settings GraphicsSettingsSystem sends
    private static MenuOption ShaderOption(Menu menu, string text, string field, EventReflectionAdjustment.NumericType type)
    {
        MenuOption option = Option(menu, text, "Left and right change the " + text + ".", null);
        EventReflectionAdjustment adjustment = option.gameObject.AddComponent<EventReflectionAdjustment>();
        // Before reading or writing, the adjustment raises getObjectEvent, which asks
        // GraphicsSettingsSystem to send its current shader settings.
        adjustment.getObjectEvent.AddListener(() => GraphicsSettingsSystem.instance.SendSettingsMessage());
        adjustment.fieldName = field;
        adjustment.numericType = type;
        adjustment.valueNames = type == EventReflectionAdjustment.NumericType.Bool ? new[] { "off", "on" } : new string[0];
        adjustment.increment = 0.25f;
        adjustment.hasMinimum = adjustment.hasMaximum = true;
        // Values top out at 1 in quarter steps, the same scale Preset uses for bloom and motion
        // blur.
        adjustment.maximumValue = 1;
        return option;
    }

    private static MenuOption Volume(Menu menu, string text, string volume)
    {
        MenuOption option = Option(menu, text, "The loudness of " + text.Replace(" volume", "") + ".", null);
        VolumeAdjustment adjustment = option.gameObject.AddComponent<VolumeAdjustment>();
        // Depends on AudioSettingsSystem already existing in the scene; Build creates it before
        // the pause menu.
        adjustment.mixer = Object.FindObjectOfType<AudioSettingsSystem>().mixer;
        adjustment.volumeName = volume;
        return option;
    }

    //A graphics preset: effects from 0 (all off) to 1 (all on and strongest)
    private static ShaderSettings Preset(string name, float effects)
    {
        // Any effects value above 0 switches on the on/off features; full reflections, chromatic
        // aberration and grain need 1. Medium (0.5) gives deferred rendering, all shadows at high
        // resolution, four cascades, low reflections, 0.5 bloom and motion blur, and no grain. Low
        // (0) gives forward rendering, no shadows, one cascade and no reflections.
        bool on = effects > 0;
        ShaderSettings preset = ScriptableObject.CreateInstance<ShaderSettings>();
        preset.settingsName = name;
        preset.renderingPath = on ? RenderingPath.DeferredShading : RenderingPath.Forward;
        preset.shadows = on ? ShadowQuality.All : ShadowQuality.Disable;
        preset.shadowResolution = on ? ShadowResolution.High : ShadowResolution.Low;
        preset.shadowCascades = on ? 4 : 1;
        preset.antiAliasing = preset.depthOfField = preset.vignette = on;
        preset.reflections = effects >= 1 ? ShaderSettings.ReflectionQuality.High : on ? ShaderSettings.ReflectionQuality.Low : ShaderSettings.ReflectionQuality.None;
        preset.motionBlur = effects;
        preset.bloom = effects;
        preset.chromaticAberration = preset.grain = effects >= 1;
        return preset;
    }

    /// <summary>
    /// Puts physics, sound, powers and effects on one "Marble" object; its shell and twenty panels
    /// live under a "Model" child. Some parts are made as separate root objects: the respawn voice,
    /// the ethereal ball, the teleport lightning and the grapple chain.
    /// </summary>
    private static MarbleControl BuildMarble(MarbleCamera marbleCamera)
    {
        GameObject marbleObject = new GameObject("Marble");
        marbleObject.tag = "Player";
        // The 0.4 scale applies to the collider, so the radius-0.5 sphere has a world radius of
        // 0.2.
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
        // The normal material keeps default friction. Oil lowers dynamic friction to 0.1 and glue
        // raises it to 1.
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
        // The gun hangs on panel 0, and the gun is told that panel is its own.
        GameObject gunObject = Child(marble.panels[0].transform, "Gun");
        marble.gun = gunObject.AddComponent<MarbleGun>();
        marble.gun.gunPanel = marble.panels[0];

        GameObject sounds = Child(marbleObject.transform, "Sounds");
        // Unity allows several AudioSources on one object, so each field gets its own source, all
        // on the single "Sounds" child and none playing on awake.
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
        // The voice object is not parented to the marble, and it is the only entry in
        // respawnVoices.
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
        lightning.AddComponent<TimedDisable>();
        // The lightning object is switched off until used; it carries a mesh filter and renderer
        // for the generator along with TimedDisable.
        lightning.SetActive(false);

        MarbleColor color = marbleObject.AddComponent<MarbleColor>();
        // Reading material rather than sharedMaterial gives the shell renderer its own copy of the
        // material. MarbleColor then changes only this marble's shell.
        color.material = shell.material;
        color.light = Child(marbleObject.transform, "Light").AddComponent<Light>();
        color.outline = outline;
        marble.colorControl = color;

        marbleObject.AddComponent<MarbleVibration>().camera = marbleCamera.transform;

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
        // The stick prefab turns off gravity on its Rigidbody and carries a CharacterJoint beside
        // a capsule collider.
        grapple.stickPrefab = EngineHost.Prefab("Grapple Stick", prefab =>
        {
            prefab.AddComponent<Rigidbody>().useGravity = false;
            prefab.AddComponent<CapsuleCollider>();
            prefab.AddComponent<CharacterJoint>();
        });

        ShootPower shoot = marbleObject.AddComponent<ShootPower>();
        shoot.aimDotPrefab = EngineHost.Prefab("Aim Dot", prefab => prefab.AddComponent<MeshRenderer>());
        shoot.crosshairPrefab = EngineHost.Prefab("Crosshair", prefab => prefab.AddComponent<MeshRenderer>());
        shoot.bulletPrefab = Bullet("Bullet", prefab =>
        {
            prefab.AddComponent<ShrinkDestroy>();
            prefab.AddComponent<BurningBullet>();
            // A trigger of radius 0.3 around a solid ball of radius 0.1 lets the burning bullet
            // detect contacts before it touches them.
            SphereCollider flame = prefab.AddComponent<SphereCollider>();
            flame.isTrigger = true;
            flame.radius = 0.3f;
        });
        // The grapple bullet's pivot is its own prefab, a kinematic body with a joint, nested
        // inside the bullet's setup.
        shoot.bulletPrefab2 = Bullet("Grapple Bullet", prefab => prefab.AddComponent<GrappleBullet>().pivot = EngineHost.Prefab("Grapple Pivot", pivot =>
        {
            pivot.AddComponent<Rigidbody>().isKinematic = true;
            pivot.AddComponent<CharacterJoint>();
        }));
        shoot.bulletPrefab3 = Bullet("Teleport Bullet", prefab =>
        {
            prefab.AddComponent<ShrinkDestroy>();
            Source(prefab).loop = true;
            prefab.AddComponent<TeleportBullet>().cage = Child(prefab.transform, "Cage").transform;
        });
        // Each shot type uses one material for both its crosshair and its aim dot.
        shoot.shootCH = shoot.shootAD = Blank("Shoot Aim");
        shoot.grappleCH = shoot.grappleAD = Blank("Grapple Aim");
        shoot.teleportCH = shoot.teleportAD = Blank("Teleport Aim");
        shoot.gunSource = Source(sounds);
        shoot.shootClip = Clip("shoot", 0.2f);

        GlueDribble glue = marbleObject.AddComponent<GlueDribble>();
        glue.marble = marble;
        // CheckCollision was added earlier in this method, so GetComponent finds it here.
        glue.marbleCC = marbleObject.GetComponent<CheckCollision>();
        glue.glueMaterial = Blank("Glue");
        glue.effectPlane = Child(marbleObject.transform, "Glue Effect").AddComponent<MeshRenderer>();
        glue.dripParticles = Child(marbleObject.transform, "Glue Drips").AddComponent<ParticleSystem>();

        UpdateGlassPos glass = marbleObject.AddComponent<UpdateGlassPos>();
        glass.glassMaterial = Blank("Force Field");
        glass.clickSource = Source(sounds);
        glass.clickSound = Clip("click", 0.1f);

        marbleObject.AddComponent<IonInventory>();
        marbleObject.AddComponent<CoreInventory>();
        return marble;
    }

    /// <summary>A bullet prefab: a small falling ball; extra sets what kind.</summary>
    private static GameObject Bullet(string name, System.Action<GameObject> extra)
    {
        // The base setup runs first and extra runs last, so extra can add to what it made. Each
        // bullet's material is named after the bullet.
        return EngineHost.Prefab(name, prefab =>
        {
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<SphereCollider>().radius = 0.1f;
            prefab.AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
            extra(prefab);
        });
    }

    /// <summary>
    /// Gives an object a mesh filter, a blank "Wedge" renderer and ModuleWedge. The module menu's
    /// wedge prefab and the glue meter both use this setup.
    /// </summary>
    private static void Wedge(GameObject wedge)
    {
        wedge.AddComponent<MeshFilter>();
        wedge.AddComponent<MeshRenderer>().sharedMaterial = Blank("Wedge");
        wedge.AddComponent<ModuleWedge>();
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        // With worldPositionStays false the child keeps its local identity transform, so it starts
        // at the parent's origin, rotation and scale.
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
        // AudioClip.Create takes a length in samples: mono, 44100 Hz, not streamed. For example
        // 0.3 s gives round(13230) = 13230 samples, and 72 s gives 3175200.
        return AudioClip.Create(name, Mathf.RoundToInt(44100 * seconds), 1, 44100, false);
    }

    /// <summary>A blank material: there is no art.</summary>
    public static Material Blank(string name)
    {
        // Each call makes a new Standard-shader material named for its use, so no two objects
        // share one unless the same result is reused.
        return new Material(Shader.Find("Standard")) { name = name };
    }

    /// <summary>
    /// A surface asset with three clips named after it; "Concrete" gives "Concrete roll" (1 s),
    /// "Concrete bounce" (0.2 s) and "Concrete jump" (0.2 s).
    /// </summary>
    public static SonicMaterial Surface(string name)
    {
        SonicMaterial material = ScriptableObject.CreateInstance<SonicMaterial>();
        material.name = name;
        material.rollingSound = Clip(name + " roll", 1f);
        material.bounceSound = Clip(name + " bounce", 0.2f);
        material.jumpSound = Clip(name + " jump", 0.2f);
        return material;
    }
}
