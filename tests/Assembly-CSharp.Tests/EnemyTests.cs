/*
 * Builds the level's common enemies from plain GameObjects and checks how each one dies, that it
 * pays its ion cell into IonInventory once, and that a saved kill holds after a reload. Child,
 * Source, Enemy and Bullet are shared builders, and Bat, Tank and BuildEnemies assemble particular
 * enemies from them. BuildEnemies is registered for the first level, so StartScene rebuilds the
 * same layout on reload. Put, Blast and Paid move the marble, fire and wait for payment. Scores
 * add up within a test, so the order of kills fixes each expected total.
 */
using UnityEngine;
using Xunit;

public class EnemyTests : LevelTest
{
    internal static GameObject Child(GameObject parent, string name, Vector3 local)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the new object's local values rather than its world pose, so the
        // localPosition below is relative to the parent.
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = local;
        return child;
    }

    internal static AudioSource Source(GameObject owner)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        // With playOnAwake off, a source only sounds when an enemy plays it, so isPlaying asserts
        // show that the enemy acted.
        source.playOnAwake = false;
        source.clip = LevelScene.Clip(owner.name, 1);
        return source;
    }

    // An enemy as a level holds it: its save identifier, a sound, and the ion cell it gives
    internal static T Enemy<T>(string name, Vector3 position, int ions) where T : Saveable
    {
        GameObject enemy = new GameObject(name);
        enemy.transform.position = position;
        Source(enemy);
        // Each enemy gets its own ion prefab whose IonCell value is the number of ions this enemy
        // pays; that value is what IonInventory's score grows by.
        enemy.AddComponent<GivesIon>().ionPrefab = EngineHost.Prefab("Ion", prefab =>
        {
            prefab.AddComponent<AudioSource>().clip = LevelScene.Clip("ding", 0.5f);
            prefab.AddComponent<SphereCollider>().isTrigger = true;
            Child(prefab, "Model", Vector3.zero).AddComponent<MeshRenderer>();
            IonCell cell = prefab.AddComponent<IonCell>();
            cell.value = ions;
            cell.particlePrefab = EngineHost.Prefab("Sparkle");
        });
        T component = enemy.AddComponent<T>();
        // The identifier is the enemy's name, which is how the save system can tell each enemy
        // apart across a reload.
        component.identifier = name;
        return component;
    }

    internal static GameObject Bullet(string tag)
    {
        return EngineHost.Prefab(tag, prefab =>
        {
            // The tag is set on the prefab itself, so instances made from it carry it; the tank
            // test uses this to make marble bullets and blasts.
            prefab.tag = tag;
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<SphereCollider>().radius = 0.2f;
        });
    }

    private static Bat Bat(Vector3 position)
    {
        Bat bat = Enemy<Bat>("bat", position, 1);
        bat.radius = 1;
        bat.model = Child(bat.gameObject, "Model", Vector3.zero).transform;
        bat.wingL = Child(bat.model.gameObject, "Wing L", Vector3.zero).transform;
        bat.wingR = Child(bat.model.gameObject, "Wing R", Vector3.zero).transform;
        bat.explosionPrefab = EngineHost.Prefab("Explosion");
        bat.flap = bat.dive = LevelScene.Clip("flap", 0.2f);
        return bat;
    }

    private static Tank Tank(string name, Vector3 position)
    {
        Tank tank = Enemy<Tank>(name, position, 50);
        tank.gameObject.AddComponent<Rigidbody>();
        BoxCollider hull = tank.gameObject.AddComponent<BoxCollider>();
        hull.center = new Vector3(0, 0.5f, 0);
        hull.size = new Vector3(2, 1, 3);
        WheelCollider[] wheels = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            // Integer division runs first: i % 2 * 2 - 1 gives x = -1 or 1, and i / 2 * 2.4f -
            // 1.2f gives z = -1.2 for i 0 and 1 and 1.2 for i 2 and 3.
            wheels[i] = Child(tank.gameObject, "Wheel " + i, new Vector3(i % 2 * 2 - 1, 0.5f, i / 2 * 2.4f - 1.2f)).AddComponent<WheelCollider>();
        }
        tank.frontLeftWheel = wheels[0];
        tank.frontRightWheel = wheels[1];
        tank.backLeftWheel = wheels[2];
        tank.backRightWheel = wheels[3];
        tank.bulletTransform = Child(tank.gameObject, "Barrel", new Vector3(0, 1.2f, 1.6f)).transform;
        tank.bulletPrefab = Bullet("Tank Bullet");
        tank.explosionPrefab = EngineHost.Prefab("Explosion");
        tank.exploder = Source(Child(tank.gameObject, "Exploder", Vector3.zero));
        tank.gunSound = Source(Child(tank.gameObject, "Gun", Vector3.zero));
        return tank;
    }

    // The common enemies apart from each other around the marble's floor
    private static void BuildEnemies()
    {
        LevelScene.Build();
        GameObject boom = EngineHost.Prefab("Explosion");
        // The enemies are tens of units apart so each can be killed alone. The bat sits one unit
        // from the origin, where the blast later reaches it.
        Bat(new Vector3(-1, 1.5f, 0));

        Crawler crawler = Enemy<Crawler>("crawler", new Vector3(30, 4, 0), 2);
        crawler.xRadius = crawler.yRadius = crawler.zRadius = 3;
        crawler.edgeRadius = 1;
        crawler.startDir = Vector3.up;
        crawler.diskBase = Child(crawler.gameObject, "Disk Base", Vector3.zero).transform;
        crawler.mainDisk = Child(crawler.gameObject, "Main Disk", Vector3.zero).transform;
        crawler.legs = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            crawler.legs[i] = Child(crawler.gameObject, "Leg " + i, Vector3.zero).transform;
        }
        crawler.explosionPrefab = boom;
        crawler.stepSource = crawler.GetComponent<AudioSource>();
        crawler.stepClip = crawler.explodeClip = LevelScene.Clip("step", 0.2f);

        HoroWallTurret turret = Enemy<HoroWallTurret>("turret", new Vector3(-30, 3, 0), 5);
        turret.swivel = Child(turret.gameObject, "Swivel", Vector3.zero).transform;
        turret.gun = Child(turret.swivel.gameObject, "Gun", Vector3.zero).transform;
        turret.bulletPrefab = Bullet("Turret Bullet");
        turret.gunSource = Source(turret.gun.gameObject);
        turret.deadClip = LevelScene.Clip("dead", 0.5f);

        Focuser focuser = Enemy<Focuser>("focuser", new Vector3(0, 1.2f, -20), 10);
        focuser.gameObject.AddComponent<Rigidbody>().useGravity = false;
        focuser.gameObject.AddComponent<SphereCollider>().radius = 1;
        focuser.blades = Child(focuser.gameObject, "Blades", Vector3.zero).transform;
        focuser.lasers = new[] { Child(focuser.gameObject, "Laser", Vector3.zero).transform };
        focuser.explosionPrefab = boom;
        focuser.exploder = Source(Child(focuser.gameObject, "Exploder", Vector3.zero));
        focuser.turn = Source(Child(focuser.gameObject, "Turn", Vector3.zero));
        focuser.sizzle = Source(Child(focuser.gameObject, "Sizzle", Vector3.zero));

        // A pusher on a ledge above the floor, and a combat platform that waits for it
        GameObject ledge = new GameObject("Ledge");
        ledge.transform.position = new Vector3(40, 1, 12);
        ledge.AddComponent<BoxCollider>().size = new Vector3(10, 2, 8);
        Pusher pusher = Enemy<Pusher>("pusher", new Vector3(40, 2, 10), 25);
        // LookRotation(up, forward) points the pusher's forward axis up, so its shell and eye,
        // offset along local z, stand above it.
        pusher.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.forward);
        pusher.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider shell = pusher.gameObject.AddComponent<BoxCollider>();
        shell.center = new Vector3(0, 0, 0.6f);
        shell.size = new Vector3(1, 0.6f, 1.2f);
        pusher.eye = Child(pusher.gameObject, "Eye", new Vector3(0, 0, 1.7f)).AddComponent<MeshRenderer>();
        Source(pusher.eye.gameObject);
        pusher.cyan = LevelScene.Blank("Cyan");
        pusher.red = LevelScene.Blank("Red");
        pusher.explosionPrefab = boom;
        pusher.exploder = Source(Child(pusher.gameObject, "Exploder", Vector3.zero));

        GameObject shaft = new GameObject("Shaft");
        // The platform starts deep in a shaft under the ledge, and it lists the pusher as the
        // enemy it waits on.
        shaft.transform.position = new Vector3(40, -80, 2);
        GameObject platformObject = Child(shaft, "Combat Platform", Vector3.zero);
        platformObject.AddComponent<Rigidbody>().isKinematic = true;
        Source(platformObject);
        CombatPlatform platform = platformObject.AddComponent<CombatPlatform>();
        platform.enemies = new[] { pusher.gameObject };
        platform.oneShots = Source(Child(platformObject, "One Shots", Vector3.zero));
        platform.startMoving = platform.stopMoving = LevelScene.Clip("clunk", 0.3f);

        Tank("tank", new Vector3(-40, 0, 0));
    }

    private static void Paid(int total)
    {
        // 150 frames give dying enemies time to explode and their ion cells time to be collected
        // before the score is read.
        EngineHost.Frames(150);
        Assert.Equal(total, IonInventory.instance.GetScore());
    }

    private void Blast()
    {
        ModuleLists modules = Object.FindObjectOfType<ModuleLists>();
        modules.SetModule(1, ModuleLists.GetModuleFromName("blast").Value);
        Press(2, "left ctrl");
    }

    private static void Put(Vector3 position, Vector3 velocity)
    {
        Rigidbody ball = Object.FindObjectOfType<MarbleControl>().GetComponent<Rigidbody>();
        // Setting the rigidbody's position and velocity directly teleports the marble and launches
        // it in one step.
        ball.position = position;
        ball.velocity = velocity;
    }

    [Fact]
    public void EachCommonEnemyDiesItsWayPaysItsIonOnceAndStaysDeadAfterAReload()
    {
        EngineHost.RegisterScene(Scenes.firstLevel, BuildEnemies);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frames(60);
        Focuser focuser = Object.FindObjectOfType<Focuser>();
        Assert.True(focuser.lasers[0].gameObject.activeSelf);
        Assert.True(focuser.sizzle.isPlaying);
        // Before any kill, the focuser's laser is active and sizzling, and it has already warmed
        // the marble.
        Assert.True(MarbleTemperature.GetTemperature() > 0.02f);

        // The marble rams the focuser: it shrinks for a second, then explodes
        Put(new Vector3(0, 0.2f, -17.5f), new Vector3(0, 0, -8));
        EngineHost.Frames(30);
        // Thirty frames into the shrink, the scale sits between its start and its end.
        Assert.InRange(focuser.transform.localScale.x, 0.3f, 0.9f);
        Paid(10);
        Assert.Null(Object.FindObjectOfType<Focuser>());

        Object.FindObjectOfType<HoroWallTurret>().Die();
        Object.FindObjectOfType<Crawler>().Die();
        // Turret 5 plus crawler 2 on top of the focuser's 10 gives 17; the bat's 1 then gives 18.
        Paid(17);
        Assert.Null(Object.FindObjectOfType<Crawler>());

        Put(new Vector3(0, 0.2f, 0), Vector3.zero);
        EngineHost.Frames(10);
        Blast();
        Paid(18);
        Assert.Null(Object.FindObjectOfType<Bat>());

        // The pusher comes for the marble off its ledge and explodes after falling; the platform
        // under the marble rises while it lives and lowers once it is gone
        Pusher pusher = Object.FindObjectOfType<Pusher>();
        Transform platform = Object.FindObjectOfType<CombatPlatform>().transform;
        Put(new Vector3(40, 0.2f, 2), Vector3.zero);
        EngineHost.Frames(60);
        // The pusher has left its ledge near z 10, and the platform has risen above y 3.
        Assert.True(pusher.transform.position.z < 8);
        Assert.False(pusher.HasExploded());
        Assert.True(platform.position.y > 3);
        EngineHost.Frames(30);
        // The pusher may already be destroyed, so a null check comes first.
        Assert.True(pusher == null || pusher.HasExploded());
        EngineHost.Frames(150);
        Assert.True(platform.position.y < -5);
        // The pusher's 25 brings the total from 18 to 43.
        Assert.Equal(43, IonInventory.instance.GetScore());

        // A stomp on the tank
        Put(new Vector3(-40, 1.7f, 0), new Vector3(0, -3, 0));
        Paid(93);
        Assert.Null(Object.FindObjectOfType<Tank>());

        SaveSystem.SaveGame();
        // Save slot 0 is selected before restarting the scene, so the reloaded level reads the
        // save just written.
        SaveSystem.SetSaveNumber(0);
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Null(Object.FindObjectOfType<Bat>());
        Assert.Null(Object.FindObjectOfType<Crawler>());
        Assert.Null(Object.FindObjectOfType<Focuser>());
        Assert.Null(Object.FindObjectOfType<Pusher>());
        Assert.Null(Object.FindObjectOfType<Tank>());
        // The turret is present again after the reload, yet killing it leaves the score at 93, so
        // its ion is not paid twice.
        Object.FindObjectOfType<HoroWallTurret>().Die();
        Paid(93);
    }

    [Fact]
    public void ABlastOutOfRangeLeavesABatFlying()
    {
        // At x = -8 the bat is out of the blast's reach, so the blast leaves it alive and no ion
        // is paid.
        EngineHost.Build(() => Bat(new Vector3(-8, 1.5f, 0)));
        EngineHost.Frames(10);
        Blast();
        EngineHost.Frames(60);
        Assert.NotNull(Object.FindObjectOfType<Bat>());
        Assert.Equal(0, IonInventory.instance.GetScore());
    }

    [Fact]
    public void ATankExplodesFromAboveOrByABlastButNotWhenHitFromTheSide()
    {
        Tank first = null, second = null;
        EngineHost.Build(() =>
        {
            first = Tank("tank 1", new Vector3(-10, 0, 10));
            second = Tank("tank 2", new Vector3(10, 0, 10));
        });
        EngineHost.Frames(10);
        // The marble rolls at 6 units/s into the first tank's side; after a second the tank is
        // still there and its exploder is silent.
        Put(new Vector3(-12, 0.2f, 10), new Vector3(6, 0, 0));
        EngineHost.Frames(60);
        Assert.True(first != null);
        Assert.False(first.exploder.isPlaying);

        // A tagged bullet falling onto the first tank and a kinematic blast placed beside the
        // second each set off an explosion within five frames.
        GameObject bullet = Object.Instantiate(Bullet("MarbleBullet"), new Vector3(-10, 2, 10), Quaternion.identity);
        bullet.GetComponent<Rigidbody>().velocity = Vector3.down * 10;
        GameObject blast = Object.Instantiate(Bullet("MarbleBlast"), new Vector3(11.1f, 0.3f, 10), Quaternion.identity);
        blast.GetComponent<Rigidbody>().isKinematic = true;
        EngineHost.Frames(5);
        Assert.True(first.exploder.isPlaying);
        Assert.True(second.exploder.isPlaying);
        // Two tanks at 50 ions each give 100.
        Paid(100);
        Assert.Null(Object.FindObjectOfType<Tank>());
    }
}
