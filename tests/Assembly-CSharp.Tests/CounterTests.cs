/*
 * Tests the ion cell economy and the module slots. It checks how added score reaches the current
 * level's save key and the HUD counter, how spending is tracked, how slotted modules map to input
 * controls, and how upgrades, collected cells and modules come back after a save and reload.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CounterTests : LevelTest
{
    [Fact]
    public void CollectedCellsFlyToTheCounterAndGoIntoTheLevelsSaveKey()
    {
        CellCounter counter = Object.FindObjectOfType<CellCounter>();
        // With the last argument false, the 5 goes into the level's key and the total at once. The
        // counter starts at 0 and reaches 5 only after 40 frames, with "0005" padded to four
        // digits.
        IonInventory.instance.AddScore(5, Color.cyan, body.position, false);
        Assert.Equal("5", SaveSystem.GetString(":CellCount_splitcomplex"));
        Assert.Equal(5, IonInventory.GetTotalScore());
        Assert.Equal(0, counter.total);

        EngineHost.Frames(40);
        Assert.Equal(5, counter.total);
        Assert.Equal("0005", counter.GetComponent<Text>().text);

        // With true, the counter rises by 3 but GetTotalScore stays 5, so these cells are shown
        // but not saved.
        IonInventory.instance.AddScore(3, Color.cyan, body.position, true);
        EngineHost.Frames(40);
        Assert.Equal(8, counter.total);
        Assert.Equal(5, IonInventory.GetTotalScore());

        Assert.True(IonInventory.CanSpend(5));
        // After spending 4 of 5, only 1 is left, so 2 is refused; the spent total is saved as "4".
        IonInventory.Spend(4);
        Assert.False(IonInventory.CanSpend(2));
        Assert.Equal("4", SaveSystem.GetString(":TotalCellsSpent"));
    }

    [Fact]
    public void ModulesAreRoutedToTheControlsOfTheirSlots()
    {
        ModuleLists modules = Object.FindObjectOfType<ModuleLists>();
        Assert.Equal("jump", modules.GetLeftModule().name);
        // The module is not owned yet, so putting it in slot 0 leaves the centre slot empty.
        Assert.False(ModuleLists.HasModule("shoot"));
        modules.SetModule(0, "shoot");
        Assert.Equal("", modules.GetCenterModule().name);

        ModuleLists.GiveModule("shoot");
        modules.SetModule(0, "shoot");
        // SetModule takes either a name or the value GetModuleFromName returns.
        modules.SetModule(1, ModuleLists.GetModuleFromName("glue").Value);
        // Slot 0 is stored under ":ModuleCenter".
        Assert.Equal("shoot", SaveSystem.GetString(":ModuleCenter"));

        // With space, both mouse buttons and left ctrl held: jump, shoot and shoot's alt read 1,
        // and glue's control reads 1 while its alt reads 0.
        EngineHost.Hold("space", "mouse 0", "mouse 1", "left ctrl");
        EngineHost.Frame();
        Assert.Equal(1f, ModuleLists.GetControl("jump"));
        Assert.Equal(1f, ModuleLists.GetControl("shoot"));
        Assert.Equal(1f, ModuleLists.GetAltControl("shoot"));
        Assert.Equal(1f, ModuleLists.GetControl("glue"));
        Assert.Equal(0f, ModuleLists.GetAltControl("glue"));
        // Holding only mouse 0 drops shoot's alt and jump to 0.
        EngineHost.Hold("mouse 0");
        EngineHost.Frame();
        Assert.Equal(0f, ModuleLists.GetAltControl("shoot"));
        Assert.Equal(0f, ModuleLists.GetControl("jump"));

        // Slot -2 takes the glider. Afterwards the centre reads empty, the glider gets its
        // control, and the slots save as "128".
        modules.SetModule(-2, ModuleLists.GetModuleFromName("glider").Value);
        Assert.Equal("", modules.GetCenterModule().name);
        Assert.Equal(1f, ModuleLists.GetControl("glider"));
        Assert.Equal("128", modules.Save());
    }

    [Fact]
    public void UpgradesRoundTripThroughTheirSaveText()
    {
        MarbleUpgrades upgrades = MarbleUpgrades.instance;
        upgrades.selfUpgrades[1] = true;
        upgrades.moduleUpgrades[11] = true;
        string saved = upgrades.Save();
        // The save text is one bit field: selfUpgrades[1] is bit 1 and moduleUpgrades[11] is bit
        // 17, so module flags start at bit 6, after the six self flags; 2 + 131072 = 131074.
        Assert.Equal(((1L << 1) | (1L << 17)).ToString(), saved);

        upgrades.selfUpgrades = new bool[6];
        upgrades.moduleUpgrades = new bool[12];
        upgrades.Load(saved);
        Assert.True(upgrades.selfUpgrades[1]);
        Assert.True(upgrades.moduleUpgrades[11]);
        // Exactly two flags come back: the true count minus one must equal one.
        Assert.Equal(1, System.Array.FindAll(upgrades.selfUpgrades, b => b).Length + System.Array.FindAll(upgrades.moduleUpgrades, b => b).Length - 1);
    }

    /// <summary>
    /// A collectable cell with a 0.3 trigger sphere, a child model whose renderer is checked after
    /// pickup, and a value of 5.
    /// </summary>
    private static IonCell Cell(string identifier, Vector3 position)
    {
        GameObject cellObject = new GameObject("Ion Cell");
        cellObject.transform.position = position;
        cellObject.AddComponent<AudioSource>().clip = LevelScene.Clip("ding", 0.5f);
        SphereCollider trigger = cellObject.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 0.3f;
        GameObject model = new GameObject("Model");
        model.transform.SetParent(cellObject.transform, false);
        model.AddComponent<MeshRenderer>();
        IonCell cell = cellObject.AddComponent<IonCell>();
        cell.identifier = identifier;
        cell.value = 5;
        cell.particlePrefab = EngineHost.Prefab("Sparkle");
        return cell;
    }

    [Fact]
    public void AnIonCellCountsOnceAndStaysCollectedAfterAReload()
    {
        EngineHost.RegisterScene(Scenes.firstLevel, () =>
        {
            LevelScene.Build();
            Cell("cell_a", new Vector3(0, 0.3f, 4));
        });
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frames(10);
        IonCell cell = Object.FindObjectOfType<IonCell>();
        // Holding w for 70 frames rolls the marble through the cell at z 4.
        Press(70, "w");
        EngineHost.Frames(40);
        CellCounter counter = Object.FindObjectOfType<CellCounter>();
        Assert.Equal(5, counter.total);
        Assert.Equal("5", SaveSystem.GetString(":CellCount_splitcomplex"));
        // A collected cell hides its model and leaves a "Sparkle(Clone)" behind.
        Assert.False(cell.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.NotNull(GameObject.Find("Sparkle(Clone)"));

        // Putting the marble back on the spent cell must not count it again.
        Object.FindObjectOfType<MarbleControl>().GetComponent<Rigidbody>().position = new Vector3(0, 0.3f, 4);
        EngineHost.Frames(40);
        Assert.Equal(5, counter.total);
        SaveSystem.SaveGame();

        // Save number 0 and a restart load the level from the save file, where the cell stays
        // hidden and the score is still 5.
        SaveSystem.SetSaveNumber(0);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        cell = Object.FindObjectOfType<IonCell>();
        Assert.False(cell.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.Equal(5, IonInventory.instance.GetScore());
        Assert.Equal("5", SaveSystem.GetString(":CellCount_splitcomplex"));
    }

    [Fact]
    public void ModulesAndTheirSlotsSurviveALevelReload()
    {
        ModuleLists.GiveModule("shoot");
        Object.FindObjectOfType<ModuleLists>().SetModule(0, "shoot");
        SaveSystem.SaveGame();
        // Restarting after SetSaveNumber(0) loads the file just written, so both the owned module
        // and its centre slot must come back.
        SaveSystem.SetSaveNumber(0);

        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.True(ModuleLists.HasModule("shoot"));
        Assert.Equal("shoot", Object.FindObjectOfType<ModuleLists>().GetCenterModule().name);
    }
}
