/*
 * Builds Kronkar and a floor turret from parts in the scene and checks how each dies and pays out.
 * Kronkar's fight starts with Activate, and making every cell non-kinematic ends it. At that point
 * the music and lava stop, the boss is destroyed and its reward is saved. The turret explodes only
 * after a stretch of fast spinning and leaves a flying ion.
 */
using UnityEngine;
using Xunit;

public class KronkarTests : MachineTest
{
    private static GameObject Ion()
    {
        return EngineHost.Prefab("Ion", prefab =>
        {
            // This ion prefab is shared by both tests: a trigger sphere worth 5, with a ding sound
            // and a Model child.
            prefab.AddComponent<AudioSource>().clip = LevelScene.Clip("ding", 0.5f);
            prefab.AddComponent<SphereCollider>().isTrigger = true;
            prefab.AddComponent<IonCell>().value = 5;
            prefab.GetComponent<IonCell>().particlePrefab = EngineHost.Prefab("Sparkle");
            new GameObject("Model").transform.SetParent(prefab.transform, false);
        });
    }

    [Fact]
    public void KronkarWalksZappingItsCellsAndPaysItsRewardWhenAllAreLoose()
    {
        Kronkar boss = Part<Kronkar>("Kronkar", new Vector3(0, 0, 10));
        boss.gameObject.AddComponent<DelayShowTitle>().title = "Kronkar";
        Transform t = boss.transform;
        boss.body = In(t);
        boss.leftArm = In(boss.body);
        boss.rightArm = In(boss.body);
        boss.leftClaw = In(boss.leftArm);
        boss.rightClaw = In(boss.rightArm);
        boss.gunDome = In(boss.body);
        boss.gunBarrel = In(boss.gunDome);
        boss.bulletPrefab = EngineHost.Prefab("Bullet", prefab => prefab.AddComponent<Rigidbody>());
        boss.cells = new System.Collections.Generic.List<Rigidbody>();
        for (int i = 0; i < 3; i++)
        {
            // The cells sit at x 0, 8 and 16 and are kinematic, so they stay held until the test
            // lets them go.
            Rigidbody cell = Body("Cell", new Vector3(8 * i, 3, 20), t);
            cell.isKinematic = true;
            boss.cells.Add(cell);
        }
        GameObject bolt = Part("Lightning", Vector3.zero);
        bolt.AddComponent<MeshFilter>();
        boss.lightning = bolt.AddComponent<LightningMeshGeneration>();
        boss.lava = new GameObject("Lava").transform;
        boss.lava.gameObject.SetActive(false);
        boss.forceField = new GameObject("Force Field");
        boss.forceField.SetActive(false);
        // One cutscene serves as both the intro and the death cutscene.
        boss.cutscene = boss.deathCutscene = Part<Cutscene>("Cutscene", new Vector3(0, 20, 0));
        boss.bossMusic = Sound("Music");
        boss.bossMusic.loop = true;
        boss.ionCellPrefab = Ion();
        boss.corePrefab = EngineHost.Prefab("Core", prefab => new GameObject("Model").transform.SetParent(prefab.transform, false));
        boss.explosion = EngineHost.Prefab("Explosion");
        EngineHost.Frames(30);
        Vector3 start = boss.body.position;
        // Before Activate, the lightning mesh is empty.
        Assert.Empty(bolt.GetComponent<MeshFilter>().mesh.vertices);

        boss.Activate();
        EngineHost.Frames(100);
        Assert.True(boss.forceField.activeSelf && boss.bossMusic.isPlaying && Playing(boss.body));
        Assert.False(marble.enabled);
        Assert.NotEqual(start, boss.body.position);
        Assert.True(bolt.GetComponent<MeshFilter>().mesh.vertices.Length > 0);
        Assert.True(boss.lava.gameObject.activeSelf);

        // All cells are released at once, and within 2 frames the music and lava stop.
        foreach (Rigidbody cell in boss.cells)
        {
            cell.isKinematic = false;
        }
        EngineHost.Frames(2);
        Assert.False(boss.bossMusic.isPlaying || boss.lava.gameObject.activeSelf);
        EngineHost.Frames(250);
        Assert.True(boss == null);
        // The reward is saved as 200 boss ions.
        Assert.Equal("200", SaveSystem.GetString(":BossIons_splitcomplex"));
        Assert.Equal(8, Object.FindObjectsOfType<IonCell>().Length);
        Assert.Equal(9, Object.FindObjectsOfType<FlyToPoint>().Length);
        Assert.Equal("Kronkar", Object.FindObjectOfType<DummyEnemySaver>().identifier);
    }

    [Fact]
    public void AFloorTurretSpunFastForASecondExplodesAndGivesItsIon()
    {
        FloorTurret turret = Body("Turret", new Vector3(10, 0.5f, 0)).gameObject.AddComponent<FloorTurret>();
        turret.identifier = "turret";
        turret.GetComponent<Rigidbody>().useGravity = true;
        turret.gun = Part("Gun", Vector3.up, turret.transform).transform;
        turret.bulletPrefab = EngineHost.Prefab("Bullet", prefab => prefab.AddComponent<Rigidbody>());
        turret.explosionPrefab = EngineHost.Prefab("Explosion");
        turret.shootSource = Sound("Shoot");
        turret.exploder = Sound("Exploder");
        turret.gameObject.AddComponent<GivesIon>().ionPrefab = Ion();
        Rigidbody rb = turret.GetComponent<Rigidbody>();
        // Angular velocity is set every frame so that friction and gravity cannot slow the spin.
        for (int i = 0; i < 50; i++)
        {
            rb.angularVelocity = new Vector3(0, 8, 0);
            EngineHost.Frame();
        }
        // A slower spell at 5 comes between two fast ones. The exploder stays silent through it,
        // and only 66 further fast frames set it off.
        rb.angularVelocity = new Vector3(0, 5, 0);
        EngineHost.Frames(30);
        Assert.False(turret.exploder.isPlaying);
        for (int i = 0; i < 66; i++)
        {
            rb.angularVelocity = new Vector3(0, 8, 0);
            EngineHost.Frame();
        }
        Assert.True(turret.exploder.isPlaying);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        EngineHost.Frames(35);
        Assert.True(turret == null);
        // GivesIon leaves a FlyToMarble pickup, and the DummyEnemySaver keeps the turret's
        // identifier.
        Assert.NotNull(Object.FindObjectOfType<FlyToMarble>());
        Assert.Equal("turret", Object.FindObjectOfType<DummyEnemySaver>().identifier);
    }
}
