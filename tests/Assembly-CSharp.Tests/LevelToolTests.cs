/*
 * Exercises level tools on objects built in code: save identifiers for saveable cells, mesh
 * colliders that lack a mesh, moving ion cells under room colliders with room visibility driven by
 * the camera, ion scale tools and swapping cells for prefabs. Each test builds its objects, mostly
 * through the Cell helper, calls the tool method directly, then checks transforms, identifiers or
 * lines captured in EngineHost.log. Frames are stepped only where the checked behaviour runs in
 * updates, as in the room visibility check.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelToolTests : EngineTest
{
    /// <summary>
    /// Builds a bare ion cell with a trigger sphere collider and the given value; the parent is set
    /// before the position, so the given position ends up as its world position.
    /// </summary>
    private static IonCell Cell(int value, Vector3 position, Transform parent = null)
    {
        GameObject cell = new GameObject("Ion " + value);
        cell.transform.SetParent(parent, false);
        cell.transform.position = position;
        cell.AddComponent<SphereCollider>().isTrigger = true;
        IonCell ion = cell.AddComponent<IonCell>();
        ion.value = value;
        return ion;
    }

    [Fact]
    public void SaveIdWizardNamesEverySaveableButTheKeptOnes()
    {
        // The scene is started first because the expected identifiers begin with the scene name
        // orrery.
        EngineHost.StartScene("orrery");
        IonCell named = Cell(1, Vector3.zero), kept = Cell(2, Vector3.one), none = Cell(5, Vector3.up);
        // named holds an ordinary identifier and is expected to be replaced, while identifiers
        // starting with an exclamation mark, the bare "!!" included, are expected to stay as they
        // are.
        named.identifier = "old";
        kept.identifier = "!door";
        none.identifier = "!!";
        SaveIDWizard wizard = new GameObject("Wizard").AddComponent<SaveIDWizard>();
        // fresh is created after the wizard and is still expected to be named: named ends in _0
        // and fresh in _1, with ten digits between the type name and that counter.
        IonCell fresh = Cell(10, Vector3.right);

        wizard.AssignIDs();
        Assert.Matches(new Regex(@"^orrery_IonCell_\d{10}_0$"), named.identifier);
        Assert.Matches(new Regex(@"^orrery_IonCell_\d{10}_1$"), fresh.identifier);
        Assert.Equal("!door", kept.identifier);
        Assert.Equal("!!", none.identifier);
    }

    [Fact]
    public void MeshCollidersWithoutAMeshTakeTheirFiltersMesh()
    {
        Mesh mesh = new Mesh();
        GameObject withFilter = new GameObject("Rock");
        withFilter.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshCollider fixable = withFilter.AddComponent<MeshCollider>();
        // lonely has no filter and is deactivated, yet the count of 2 includes it alongside
        // fixable, so inactive colliders are expected to be found too.
        MeshCollider lonely = new GameObject("Wall").AddComponent<MeshCollider>();
        lonely.gameObject.SetActive(false);

        FixMissingMeshColliders fixer = new GameObject("Fixer").AddComponent<FixMissingMeshColliders>();
        Assert.Equal(2, fixer.GetAllMissingMeshColliders().Count);
        fixer.FixColliders();
        Assert.Same(mesh, fixable.sharedMesh);
        // Without a filter, lonely keeps its null mesh and a line about the missing filter is
        // expected in the log.
        Assert.Null(lonely.sharedMesh);
        Assert.Contains(EngineHost.log, line => line.Contains("No mesh filter"));
    }

    [Fact]
    public void IonCellsMoveUnderTheirRoomAndRoomsShowThemOnlyToTheCameraInside()
    {
        GameObject room = new GameObject("Kitchen");
        room.layer = 10;
        room.transform.position = new Vector3(0, 0, 20);
        // A 10-unit box centred at z 20 spans z 15 to 25, so the cell at z 21 lies inside the room
        // and the one at z 60 does not.
        room.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        room.AddComponent<RoomOptimization>();
        IonCell inside = Cell(1, new Vector3(1, 1, 21)), outside = Cell(1, new Vector3(0, 0, 60));
        IonAutoRoomPlace placer = new GameObject("Placer").AddComponent<IonAutoRoomPlace>();

        placer.MoveIonCells();
        Assert.Same(room.transform, inside.transform.parent);
        // A cell outside every room is expected to end up under the placer itself.
        Assert.Same(placer.transform, outside.transform.parent);

        GameObject camera = new GameObject("Main Camera");
        // The tag makes this the main camera; its MarbleCamera is disabled and is only read for
        // currentRoomName.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        MarbleCamera marbleCamera = camera.AddComponent<MarbleCamera>();
        marbleCamera.enabled = false;
        // The camera starts at the origin, outside the room's z 15 to 25 span, so two frames leave
        // the inside cell hidden.
        EngineHost.Frames(2);
        Assert.False(inside.gameObject.activeSelf);
        // z 18 lies inside the box, so one frame shows the cell and records the room name; z 40 is
        // outside, so the cell is hidden again.
        camera.transform.position = new Vector3(0, 0, 18);
        EngineHost.Frame();
        Assert.True(inside.gameObject.activeSelf);
        Assert.Equal("Kitchen", marbleCamera.currentRoomName);
        camera.transform.position = new Vector3(0, 0, 40);
        EngineHost.Frame();
        Assert.False(inside.gameObject.activeSelf);
    }

    [Fact]
    public void IonScaleToolsFollowTheHeightAndPrefabsReplaceCells()
    {
        GameObject geometry = new GameObject("GeometryBase");
        geometry.transform.localScale = new Vector3(2, 1, 2);
        GameObject group = new GameObject("Ions");
        IonCell low = Cell(1, new Vector3(0, 0, 0), group.transform), high = Cell(5, new Vector3(0, 64, 0), group.transform);
        // GeometryBase is scaled 2 on x and z; AutoScale is expected to give high, at height 64
        // with miniLevel 1, the inverse 0.5 on x and z, while low keeps unit scale.
        high.miniLevel = 1;

        new GameObject("Scaler").AddComponent<AutoScaleIons>().AutoScale();
        Assert.Equal(new Vector3(0.5f, 1, 0.5f), high.transform.localScale);
        Assert.Equal(Vector3.one, low.transform.localScale);

        new GameObject("Fixer").AddComponent<FixIonScale>().FixScale();
        // Worked value: -64 / 92.3325 is about -0.693, its exponential about 0.5, and 0.5 × 0.2 ×
        // 2 gives about 0.2 on x, while low at height 0 is expected to reach 2 on z.
        float scale = Mathf.Exp(-64 / 92.3325f) * 0.2f * 2;
        Assert.Equal(scale, high.transform.localScale.x, 4);
        Assert.Equal(0.2f, high.transform.localScale.y, 4);
        Assert.Equal(2f, low.transform.localScale.z, 4);

        // Only a value-1 prefab is given, so low is expected to be destroyed and replaced by a
        // clone under the same parent, while high, value 5, stays and a missing-prefab line is
        // logged.
        GameObject onePrefab = EngineHost.Prefab("Ion Cell 1", prefab => prefab.AddComponent<IonCell>().value = 1);
        ResetIonsToPrefabs resetter = new GameObject("Resetter").AddComponent<ResetIonsToPrefabs>();
        resetter.ionCellPrefabs = new[] { onePrefab };
        resetter.ResetIons();
        Assert.False(low);
        Assert.True(high);
        Assert.NotNull(GameObject.Find("Ion Cell 1(Clone)"));
        Assert.Same(group.transform, GameObject.Find("Ion Cell 1(Clone)").transform.parent);
        Assert.Contains(EngineHost.log, line => line.Contains("Could not find a matching prefab"));
    }
}
