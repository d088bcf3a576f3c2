/*
 * Tests the ion cell shop, the hub, the portal force tester, the library projector, level
 * unlocking and saving a dead enemy. Builders assemble each contraption from bare objects. Tests
 * seed save keys such as ":CellCount_dynamo" to set the cells on hand, drive input with Press and
 * Hold, and read results from label text, save keys and each Saveable's Save text. Several tests
 * save, set the save number to 0 and restart the level to check that state comes back from the
 * file.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests : LevelTest
{
    private static GameObject Part(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        // Borrows ModuleTests' part builder so parts here are made the same way.
        return ModuleTests.Part(name, parent, position);
    }

    private static T Text<T>(string name, Transform parent) where T : Component
    {
        // Makes a child object carrying T; it serves for UI Text, TextMeshPro and SpriteRenderer
        // alike.
        return Part(name, parent).AddComponent<T>();
    }

    /// <summary>The marble lab: the upgrade shop's menu in the pause menu, its options bound to the shop, and the gimbal.</summary>
    private static void BuildLab()
    {
        PauseMenu pauseMenu = Object.FindObjectOfType<OverlayCamera>().pauseMenu;
        // The shop menu sits under the pause menu and is registered as "marblelab", the name the
        // pause menu uses to open it.
        Menu menu = Part("Upgrades", pauseMenu.transform).AddComponent<Menu>();
        menu.pauseMenu = pauseMenu;
        menu.selectSound = menu.pressSound = LevelScene.Clip("click", 0.1f);
        menu.descriptionText = Text<Text>("Description", menu.transform);
        pauseMenu.otherMenus = new[] { new PauseMenu.OtherMenu { menuName = "marblelab", menu = menu } };

        UpgradePurchaseManager shop = Part("Upgrade Shop").AddComponent<UpgradePurchaseManager>();
        shop.identifier = "upgrades";
        // Grip is a self upgrade at index 1 costing 100. Triple Shot is a module upgrade for
        // "shoot" at index 1 costing 50. Wings costs 10000, more than any test here holds.
        shop.upgrades = new[]
        {
            new UpgradePurchaseManager.UpgradeForPurchase { name = "Grip", description = "Roll harder.", index = 1, cellCost = 100 },
            new UpgradePurchaseManager.UpgradeForPurchase { name = "Triple Shot", isModuleUpgrade = true, moduleName = "shoot", index = 1, cellCost = 50 },
            new UpgradePurchaseManager.UpgradeForPurchase { name = "Wings", index = 2, cellCost = 10000 }
        };
        // One purchased flag per upgrade, in the same order as upgrades.
        shop.purchasedUpgrades = new bool[3];
        menu.options = new MenuOption[3];
        for (int i = 0; i < 3; i++)
        {
            MenuOption option = Text<Text>("Option " + i, menu.transform).gameObject.AddComponent<MenuOption>();
            // Options stack 250 apart, going down.
            option.transform.localPosition = new Vector3(0, -525 - 250 * i, 0);
            // Each callback hands its own option to HitButton, which is how the shop knows which
            // upgrade was chosen. The option is declared inside the loop, so each lambda captures
            // a different one.
            option.callback.AddListener(() => shop.HitButton(option));
            // The same MenuOption is both the menu's entry and the upgrade's option, so label
            // changes made by the shop show in the menu.
            menu.options[i] = shop.upgrades[i].option = option;
        }
        menu.gameObject.SetActive(false);

        GimbalAnimation gimbal = Part("Gimbal").AddComponent<GimbalAnimation>();
        gimbal.mountOrigin = gimbal.gimbalRingOrigin = Part("Mount", gimbal.transform).transform;
        gimbal.yFrame = Part("Y", gimbal.transform).transform;
        gimbal.xyFrame = Part("XY", gimbal.yFrame).transform;
        // The XYZ frame hangs 3 up inside XY, which hangs inside Y.
        gimbal.xyzFrame = Part("XYZ", gimbal.xyFrame, new Vector3(0, 3, 0)).transform;
        gimbal.spikes = new[] { Part("Spike", gimbal.transform).transform };
        gimbal.marbleArm = Part("Arm", gimbal.transform).transform;
        gimbal.cameraPos = Part("Lab Camera", gimbal.transform).transform;
        gimbal.ballMaterial = LevelScene.Blank("Lab Ball");
    }

    [Fact]
    public void BuyingAnUpgradeSpendsIonCellsAndIsSavedAndTooDearIsRefused()
    {
        EngineHost.RegisterScene(Scenes.firstLevel, () =>
        {
            LevelScene.Build();
            BuildLab();
        });
        EngineHost.StartScene(Scenes.firstLevel);
        // 300 cells in the dynamo key are what the test can spend.
        SaveSystem.SetString(":CellCount_dynamo", "300");
        EngineHost.Frames(5);
        UpgradePurchaseManager shop = Object.FindObjectOfType<UpgradePurchaseManager>();
        MenuOption[] options = System.Array.ConvertAll(shop.upgrades, u => u.option);

        // BeginGrab opens the Upgrades menu and disables the marble.
        Object.FindObjectOfType<GimbalAnimation>().BeginGrab();
        EngineHost.Frames(2);
        Assert.Equal("Upgrades", OverlayCamera.currentMenu.name);
        Assert.False(Object.FindObjectOfType<MarbleControl>().enabled);
        // An affordable upgrade shows its name and cost, while Triple Shot reads locked because
        // "shoot" is not owned.
        Assert.Equal("Grip: #100", options[0].GetComponent<Text>().text);
        Assert.Equal("[upgrade locked]", options[1].GetComponent<Text>().text);

        // Space on the first option buys Grip: it sets selfUpgrades[1] and spends 100, leaving
        // 200.
        Press(1, "space");
        EngineHost.Frame();
        Assert.True(MarbleUpgrades.instance.selfUpgrades[1]);
        Assert.Equal("100", SaveSystem.GetString(":TotalCellsSpent"));
        Assert.Equal(200, IonInventory.GetTotalScore());
        Assert.Equal("Grip ON", options[0].GetComponent<Text>().text);

        EngineHost.Frames(130);
        // Two presses of s move the selection to index 2, Wings.
        Press(1, "s");
        EngineHost.Frame();
        Press(1, "s");
        EngineHost.Frame();
        Assert.Equal(2, OverlayCamera.currentMenu.selectedIndex);
        // Wings costs 10000 against 200 on hand, so it is refused: nothing is bought and the spent
        // total stays "100".
        Press(1, "space");
        EngineHost.Frame();
        Assert.False(shop.purchasedUpgrades[2]);
        Assert.False(MarbleUpgrades.instance.selfUpgrades[2]);
        Assert.Equal("100", SaveSystem.GetString(":TotalCellsSpent"));

        // After a reload from the save file, Grip is still bought with its label restored, and the
        // total is still 200.
        SaveSystem.SaveGame();
        SaveSystem.SetSaveNumber(0);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        shop = Object.FindObjectOfType<UpgradePurchaseManager>();
        Assert.True(shop.purchasedUpgrades[0]);
        Assert.Equal("Grip ON", shop.upgrades[0].option.GetComponent<Text>().text);
        Assert.Equal(200, IonInventory.GetTotalScore());
    }

    [Fact]
    public void AnUpgradeGoesFromLockedToPurchaseToEnabledAndDisabledAndBackWithoutPayingTwice()
    {
        EngineHost.Build(BuildLab);
        SaveSystem.SetString(":CellCount_dynamo", "300");
        EngineHost.Frame();
        Object.FindObjectOfType<GimbalAnimation>().BeginGrab();
        UpgradePurchaseManager shop = Object.FindObjectOfType<UpgradePurchaseManager>();
        MenuOption triple = shop.upgrades[1].option;
        // Presses Triple Shot's option, steps one frame and returns its new label.
        string Hit()
        {
            shop.HitButton(triple);
            EngineHost.Frame();
            return triple.GetComponent<Text>().text;
        }

        // While the module is not owned, a press does nothing.
        Assert.Equal("[upgrade locked]", Hit());
        Assert.False(shop.purchasedUpgrades[1]);
        ModuleLists.GiveModule("shoot");
        EngineHost.Frame();
        Assert.Equal("Triple Shot: #50", triple.GetComponent<Text>().text);
        // The first press buys for 50 and turns the upgrade on. The next press turns it off, and
        // the description tells how to re-enable it. A third press turns it on again, and the
        // spent total stays at "50".
        Assert.Equal("Triple Shot ON", Hit());
        Assert.True(MarbleUpgrades.instance.moduleUpgrades[1]);
        Assert.Equal("Triple Shot OFF", Hit());
        Assert.False(MarbleUpgrades.instance.moduleUpgrades[1]);
        Assert.Contains("select to re-enable", triple.description);
        Assert.Equal("Triple Shot ON", Hit());
        Assert.Equal("50", SaveSystem.GetString(":TotalCellsSpent"));
        // The shop's save text reads "2" with only purchasedUpgrades[1] set.
        Assert.Equal("2", shop.Save());
    }

    [Fact]
    public void TheHudCounterStartsFromTheSavedCellTotals()
    {
        // Each key line "=> key" is followed by its value: 40 cells collected, 5 boss ions, 10
        // spent.
        File.WriteAllLines(SaveFile(), new[] { "=> :CellCount_dynamo", "40", "=> :BossIons_splitcomplex", "5", "=> :TotalCellsSpent", "10" });
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        CellCounter counter = Object.FindObjectOfType<CellCounter>();
        // The counter starts from 40 + 5 - 10 = 35, shown as "0035".
        Assert.Equal(35, counter.total);
        Assert.Equal("0035", counter.GetComponent<Text>().text);
    }

    private static ProgressDisplay Display(string sceneName, string moduleName, int levelNumber, int totalIonCells)
    {
        ProgressDisplay display = Part("Progress " + sceneName).AddComponent<ProgressDisplay>();
        display.sceneName = sceneName;
        display.moduleName = moduleName;
        display.levelNumber = levelNumber;
        display.totalIonCells = totalIonCells;
        display.bgRenderer = display.gameObject.AddComponent<MeshRenderer>();
        display.bgRenderer.sharedMaterial = LevelScene.Blank("Panel");
        Transform ui = display.UIRotator = Part("Rotator", display.transform).transform;
        // One sprite renderer fills several fields, while checkmarkI gets its own so its enabled
        // state can be checked.
        display.levelSpriteRenderer = display.moduleSpriteRenderer = display.checkmarkM = display.checkmarkP = display.checkmarkS = Text<SpriteRenderer>("Sprites", ui);
        display.checkmarkI = Text<SpriteRenderer>("Check", ui);
        display.levelNameText = display.moduleText = display.planckCoreText = display.subspaceText = Text<TextMeshPro>("Texts", ui);
        display.ionCellsText = Text<TextMeshPro>("Ion Cells", ui);
        display.percentageText = Text<TextMeshPro>("Percentage", ui);
        return display;
    }

    [Fact]
    public void TheHubShowsProgressAndItsDoorOpensForEnoughCores()
    {
        // Splitcomplex holds 10 cells and dynamo 150 with its core, and "shadow" is owned; belfry
        // has nothing.
        SaveSystem.SetString(":CellCount_splitcomplex", "10");
        SaveSystem.SetString(":CellCount_dynamo", "150");
        SaveSystem.SetString(":HasCore_dynamo", "True");
        ModuleLists.GiveModule("shadow");
        ProgressDisplay dynamo = null, belfry = null;
        HallBlockDoor door = null;
        EngineHost.Build(() =>
        {
            dynamo = Display("dynamo", "shadow", 1, 600);
            belfry = Display("belfry", "glider", 3, 1200);
            foreach (string level in new[] { "dynamo", "belfry" })
            {
                GameObject sphere = Part("Orbital Sphere " + level);
                sphere.AddComponent<MeshRenderer>();
                sphere.AddComponent<OrbitalSphere>().levelName = level;
            }
            GameObject doorway = Part("Hall Door", null, new Vector3(1.5f, 0.5f, 0));
            doorway.AddComponent<BoxCollider>().isTrigger = true;
            door = doorway.AddComponent<HallBlockDoor>();
            door.coreRequirement = 2;
            door.leftDoor = Part("Left", doorway.transform).transform;
            door.rightDoor = Part("Right", doorway.transform).transform;
        });
        EngineHost.Frame();
        Assert.Equal("ion cells: 150/600", dynamo.ionCellsText.text);
        Assert.Equal("71%", dynamo.percentageText.text);
        // With no subspace found for dynamo, its line says so and checkmarkI stays off.
        Assert.Equal("subspace: not found", dynamo.subspaceText.text);
        Assert.False(dynamo.checkmarkI.enabled);
        // Belfry, with nothing saved, shows a black panel and no UI, and its orbital sphere is
        // hidden while dynamo's shows.
        Assert.Equal(Color.black, belfry.bgRenderer.material.GetColor("_EmissionColor"));
        Assert.False(belfry.UIRotator.gameObject.activeSelf);
        Assert.True(GameObject.Find("Orbital Sphere dynamo").GetComponent<Renderer>().enabled);
        Assert.False(GameObject.Find("Orbital Sphere belfry").GetComponent<Renderer>().enabled);

        // Rolling right for 60 frames reaches the door trigger at x 1.5. With one core against a
        // requirement of 2, the doors stay shut.
        Press(60, "d");
        EngineHost.Frames(20);
        Assert.Equal(Vector3.zero, door.leftDoor.localPosition);
        // Moving the marble off the door first means the move back is a new entry into the
        // trigger.
        body.position = new Vector3(0, 0.2f, 3);
        EngineHost.Frames(5);
        SaveSystem.SetString(":HasCore_belfry", "True");
        body.position = new Vector3(1.5f, 0.2f, 0);
        EngineHost.Frames(20);
        // With belfry's core added, the two halves slide to ±1.95.
        Assert.Equal(new Vector3(1.95f, 0, 0), door.leftDoor.localPosition);
        Assert.Equal(new Vector3(-1.95f, 0, 0), door.rightDoor.localPosition);
    }

    private static bool Lit(Renderer circle)
    {
        // A circle counts as lit when its emission equals the portal colour, magenta.
        return circle.material.GetColor("_EmissionColor") == Color.magenta;
    }

    [Fact]
    public void PressingTheForceTesterLightsThePortalsCirclesUntilItOpens()
    {
        BigPortalManager manager = null;
        EngineHost.Build(() =>
        {
            manager = Part("Big Portal").AddComponent<BigPortalManager>();
            BigPortalColor color = manager.portalColor = manager.gameObject.AddComponent<BigPortalColor>();
            color.color = Color.magenta;
            color.mainRenderers = color.portalRenderers = new Renderer[0];
            color.sphereRenderers = new Renderer[12];
            for (int i = 0; i < 12; i++)
            {
                color.sphereRenderers[i] = Part("Circle " + i, manager.transform).AddComponent<MeshRenderer>();
                color.sphereRenderers[i].sharedMaterial = LevelScene.Blank("Circle");
            }
            color.light = manager.gameObject.AddComponent<Light>();
            manager.portal = Part("Portal", manager.transform);
            manager.portal.SetActive(false);
            manager.chime = manager.gameObject.AddComponent<AudioSource>();
            manager.chime.clip = LevelScene.Clip("chime", 0.5f);

            // The plate sits on a mount at z -0.6. With drag 20 and every axis but z locked, the
            // marble can only push it along z.
            GameObject plate = Part("Force Tester", Part("Tester Mount", null, new Vector3(0, 0.3f, -0.6f)).transform);
            plate.AddComponent<BoxCollider>().size = new Vector3(1, 0.6f, 0.2f);
            Rigidbody plateBody = plate.AddComponent<Rigidbody>();
            plateBody.useGravity = false;
            plateBody.drag = 20;
            plateBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
            plate.AddComponent<ForceTester>().bpm = manager;
        });
        Renderer[] circles = manager.portalColor.sphereRenderers;
        EngineHost.Frames(2);
        Assert.False(Lit(circles[0]));

        // Holding s rolls the marble against the plate. After 150 frames the first circle is lit
        // but not the twelfth, the chime plays and the portal is still shut; after 400 more, all
        // twelve are lit and the portal opens.
        EngineHost.Hold("s");
        EngineHost.Frames(150);
        Assert.True(Lit(circles[0]));
        Assert.False(Lit(circles[11]));
        Assert.True(manager.chime.isPlaying);
        Assert.False(manager.portal.activeSelf);
        EngineHost.Frames(400);
        EngineHost.Hold();
        Assert.True(Lit(circles[11]));
        Assert.True(manager.portal.activeSelf);
    }

    [Fact]
    public void TheLibraryPagesThroughItsSlidesAndUnlocksOneForItsCost()
    {
        Directory.CreateDirectory(Application.streamingAssetsPath);
        // The slides file holds three slides.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "libraryslides.json"),
            "{\"slides\":[{\"title\":\"First\",\"body\":\"one\"},{\"title\":\"Second\",\"body\":\"two\"},{\"title\":\"Third\",\"body\":\"three\"}]}");
        //A gamepad whose start button is Pause, the control that leaves the projector
        string pad = Path.Combine(dataFolder, "pad.json");
        // The binding maps joystick 1 button 7 to the Pause control.
        File.WriteAllText(pad, "{\"bindings\":[{\"bindingIdentifier\":\"pause\",\"controlName\":\"Pause\",\"inputName\":\"joystick 1 button 7\",\"multiplier\":1.0}]}");
        PlayerPrefs.SetString("ControllerBindingFile1", pad);
        EngineHost.StartScene(Scenes.firstLevel);
        SaveSystem.SetString(":CellCount_dynamo", "200");
        LibraryBrowse library = null;
        EngineHost.Build(() =>
        {
            GameObject projector = Part("Projector", null, new Vector3(0, 3, 0));
            projector.AddComponent<AudioSource>().clip = LevelScene.Clip("switch", 0.2f);
            library = projector.AddComponent<LibraryBrowse>();
            library.identifier = "library";
            library.onoffSound = projector.AddComponent<AudioSource>();
            library.humSound = projector.AddComponent<AudioSource>();
            library.humSound.clip = library.onoffSound.clip = LevelScene.Clip("hum", 2f);
            library.marbleSnap = Part("Snap", projector.transform, new Vector3(0.9f, -2.8f, 0)).transform;
            library.cage = library.cameraPos = Part("Camera Spot", projector.transform).transform;
            library.coneRenderer = projector.AddComponent<MeshRenderer>();
            library.canvas = Part("Canvas", projector.transform);
            library.titleText = Text<TextMeshProUGUI>("Title", library.canvas.transform);
            library.bodyText = Text<TextMeshProUGUI>("Body", library.canvas.transform);

            GameObject pad = Part("Projector Pad", null, new Vector3(1.2f, 0.2f, 0));
            pad.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 2);
            pad.AddComponent<ProjectorMeshL>().projector = library;
        });
        //A save from when the slides file held one slide
        library.Load("0");
        Rigidbody ball = Object.FindObjectOfType<MarbleControl>().GetComponent<Rigidbody>();
        EngineHost.Frames(30);
        // Rolling right carries the marble onto the pad at x 1.2. The projector then snaps the
        // marble into place, disables it and shows the canvas, with the title in lower case.
        Press(30, "d");
        EngineHost.Frames(30);
        Assert.Equal("first", library.titleText.text);
        // A locked slide shows the unlock prompt with its cost of 123.
        Assert.Equal("Press [bind] to unlock this slide for 123 Ion Cells.", library.bodyText.text);
        Assert.False(Object.FindObjectOfType<MarbleControl>().enabled);
        Assert.Equal(library.marbleSnap.position, ball.transform.position);
        Assert.True(library.canvas.activeSelf);

        Press(1, "d");
        EngineHost.Frame();
        Assert.Equal("second", library.titleText.text);
        // Space unlocks slide two: its body shows, 200 - 123 leaves 77, and the save becomes one
        // flag per slide, "010".
        Press(1, "space");
        EngineHost.Frame();
        Assert.Equal("two", library.bodyText.text);
        Assert.Equal(77, IonInventory.GetTotalScore());
        Assert.Equal("010", library.Save());
        // Two presses of a from the second slide go back past the first and wrap to the third.
        Press(1, "a");
        EngineHost.Frame();
        Press(1, "a");
        EngineHost.Frame();
        Assert.Equal("third", library.titleText.text);
        // With 77 left, the third slide's 123 cannot be paid, so the save text is unchanged.
        Press(1, "space");
        EngineHost.Frame();
        Assert.Equal("010", library.Save());

        // The Pause button leaves the projector: the marble is enabled and tagged "Player" again,
        // the game is not paused, and the marble is sent upward.
        Press(1, "joystick 1 button 7");
        EngineHost.Frames(2);
        Assert.True(Object.FindObjectOfType<MarbleControl>().enabled);
        Assert.Equal("Player", ball.tag);
        Assert.False(OverlayCamera.gameIsPaused);
        Assert.True(ball.velocity.y > 1);
    }

    [Fact]
    public void LevelsOpenInOrderAndASubspaceWithHalfItsLevelsCells()
    {
        // Splitcomplex and the shooting gallery are open from the start; dynamo needs at least one
        // cell in splitcomplex.
        Assert.True(NewLevelMenu.CanVisit("splitcomplex", 0));
        Assert.True(NewLevelMenu.CanVisit("shooting_gallery", 0));
        Assert.False(NewLevelMenu.CanVisit("dynamo", 0));
        SaveSystem.SetString(":CellCount_splitcomplex", "1");
        Assert.True(NewLevelMenu.CanVisit("dynamo", 0));
        Assert.False(NewLevelMenu.CanVisit("forest", 0));

        SaveSystem.SetString(":CellCount_dynamo", "299");
        // Subspace, index 1 of dynamo, stays shut with 299 cells and opens once a boss ion is
        // added, which also opens the forest.
        Assert.False(NewLevelMenu.CanVisit("subspace", 1));
        SaveSystem.SetString(":BossIons_dynamo", "1");
        Assert.True(NewLevelMenu.CanVisit("subspace", 1));
        Assert.True(NewLevelMenu.CanVisit("forest", 0));
    }

    /// <summary>
    /// A Saveable whose own save is always false. Die or a true load puts a DummyEnemySaver with
    /// the same identifier in its place and destroys the enemy.
    /// </summary>
    private class Enemy : Saveable
    {
        public void Die()
        {
            DummyEnemySaver.Create(identifier);
            Destroy(gameObject);
        }

        public override string Save()
        {
            return false.ToString();
        }

        public override void Load(string saveData)
        {
            if (bool.Parse(saveData))
            {
                DummyEnemySaver.Create(identifier);
                Destroy(gameObject);
            }
        }
    }

    [Fact]
    public void ADeadEnemysSaverKeepsItDeadAfterEveryReload()
    {
        EngineHost.RegisterScene(Scenes.firstLevel, () =>
        {
            LevelScene.Build();
            Part("Scout").AddComponent<Enemy>().identifier = "scout_1";
        });
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Object.FindObjectOfType<Enemy>().Die();
        EngineHost.Frame();
        for (int reload = 0; reload < 2; reload++)
        {
            SaveSystem.SaveGame();
            // After each save the file holds "=> scout_1" followed by True, written by the saver,
            // not the enemy.
            Assert.Contains("=> scout_1\nTrue", File.ReadAllText(SaveFile()).Replace("\r", ""));
            // Running the reload twice checks that the saver made at load time keeps writing True,
            // so the enemy stays dead across further reloads.
            EngineHost.StartScene(Scenes.firstLevel);
            EngineHost.Frame();
            Assert.Null(Object.FindObjectOfType<Enemy>());
            Assert.Equal("scout_1", Object.FindObjectOfType<DummyEnemySaver>().identifier);
        }
    }
}
