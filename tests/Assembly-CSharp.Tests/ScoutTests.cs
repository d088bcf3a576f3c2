/*
 * Builds a stealth area in the first level and moves the marble through it to test the scout
 * network. Start registers BuildArea as the level's builder, so each test gets fresh values in the
 * network, gun, door, mines and tiles fields. The alarm has four visible signs that AssertAlarm
 * checks together: the music plays clip 1 instead of clip 0, the gun's spotlight turns on, and
 * both door sides move from local x ±4 to 0. Put moves the marble by setting its Rigidbody
 * directly, and Shown reads which minefield texture a tile shows. The tests cover sightings,
 * mines, the alarm timeout, killing a scout and saving that kill, line of sight, and patrol loops.
 */
using UnityEngine;
using Xunit;

public class ScoutTests : LevelTest
{
    /// <summary>
    /// These five fields are assigned by BuildArea during the scene build, so they stay null until
    /// Start has run.
    /// </summary>
    private ScoutNetwork network;
    private BigGun gun;
    private BigDoor door;
    private Minesweeper mines;
    /// <summary>
    /// Indexed [i, j] for the tile at world x = 32 + 2i and z = 32 + 2j. For example, [0, 0] sits
    /// at (32, 32) and [8, 8] at (48, 48).
    /// </summary>
    private MinesweeperTile[,] tiles;

    /// <summary>
    /// Offsets the child along x only. This is how the door sides get their starting local x of 4
    /// and -4.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, float x = 0)
    {
        return EnemyTests.Child(parent, name, new Vector3(x, 0, 0));
    }

    /// <summary>
    /// Puts every working part of the scout under a tilted Body child. The body has a sphere
    /// collider and a ScoutBody that points back at the scout, and it carries the blades and the
    /// lamp. The exploder is a separate child of the scout itself.
    /// </summary>
    private static Scout Scout(Vector3 position)
    {
        Scout scout = EnemyTests.Enemy<Scout>("scout", position, 10);
        GameObject body = Child(scout.gameObject, "Body");
        body.transform.localRotation = Quaternion.Euler(-50, 0, 0);
        body.AddComponent<SphereCollider>().radius = 0.5f;
        body.AddComponent<ScoutBody>().scout = scout;
        scout.body = body.transform;
        scout.blades = Child(body, "Blades").transform;
        scout.lamp = Child(body, "Lamp").AddComponent<Light>();
        scout.exploder = EnemyTests.Source(Child(scout.gameObject, "Exploder"));
        scout.explosionPrefab = EngineHost.Prefab("Explosion");
        return scout;
    }

    // The stealth area: a scout watching the marble's spawn from above, a big gun, a big door,
    // the alarm music and a minefield far off
    private void BuildArea(Vector3 scoutPosition)
    {
        LevelScene.Build();
        GameObject musicObject = new GameObject("Music");
        EnemyTests.Source(musicObject);
        SimpleCuttingLoopPoints music = musicObject.AddComponent<SimpleCuttingLoopPoints>();
        // GetClipNumber returns 0 while calm and 1 during the alarm, so index 1 holds the alarm
        // music.
        music.clips = new SimpleCuttingLoopPoints.LoopPointClip[2];
        for (int i = 0; i < 2; i++)
        {
            music.clips[i] = new SimpleCuttingLoopPoints.LoopPointClip { clip = LevelScene.Clip("music " + i, 10), endSample = 441000 };
        }

        gun = new GameObject("Big Gun").AddComponent<BigGun>();
        gun.transform.position = new Vector3(20, 5, 20);
        EnemyTests.Source(gun.gameObject);
        gun.spotlight = Child(gun.gameObject, "Spotlight").AddComponent<Light>();
        // The bullet prefab has gravity turned off. The first test checks that a "Big
        // Bullet(Clone)" exists once the alarm has been on for a while.
        gun.bulletPrefab = EngineHost.Prefab("Big Bullet", prefab => prefab.AddComponent<Rigidbody>().useGravity = false);

        door = new GameObject("Big Door").AddComponent<BigDoor>();
        door.transform.position = new Vector3(0, 0, 30);
        EnemyTests.Source(door.gameObject);
        // Local x of ±4 is the door's calm position. AssertAlarm expects both sides at 0 while the
        // alarm is on.
        door.posSide = Child(door.gameObject, "Pos Side", 4).transform;
        door.negSide = Child(door.gameObject, "Neg Side", -4).transform;

        network = new GameObject("Scout Network").AddComponent<ScoutNetwork>();
        network.identifier = "network";
        // Each array has one element, so the tests use scouts[0] and the single gun and door.
        network.scouts = new[] { Scout(scoutPosition) };
        network.bigGuns = new[] { gun };
        network.bigDoors = new[] { door };
        network.music = music;
        GameObject voice = new GameObject("Caught Voice");
        EnemyTests.Source(voice);
        network.firstCaughtVO = voice.AddComponent<VoiceOver>();

        mines = new GameObject("Minesweeper").AddComponent<Minesweeper>();
        mines.transform.position = new Vector3(40, 0, 40);
        // There are ten textures, and the tests read index 0 to 8 as a neighbour count and 9 as a
        // mine. Each texture is a separate object, so IndexOf in Shown tells them apart by
        // reference.
        mines.textures = new Texture[10];
        for (int i = 0; i < 10; i++)
        {
            mines.textures[i] = new Texture2D(1, 1);
        }
        tiles = new MinesweeperTile[9, 9];
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                GameObject tile = new GameObject("Tile");
                tile.transform.position = new Vector3(32 + 2 * i, 0.1f, 32 + 2 * j);
                // Tiles are 1.9 wide on a 2-unit grid, so a 0.1 gap separates neighbours and a
                // marble placed at a tile's centre touches only that tile.
                tile.AddComponent<BoxCollider>().size = new Vector3(1.9f, 0.2f, 1.9f);
                // Every tile needs a renderer with a material, because Shown reads mainTexture
                // from it.
                tile.AddComponent<MeshRenderer>().sharedMaterial = LevelScene.Blank("Tile");
                EnemyTests.Source(tile);
                tiles[i, j] = tile.AddComponent<MinesweeperTile>();
                tiles[i, j].controller = mines;
            }
        }
    }

    private void Start(Vector3 scoutPosition)
    {
        // Registering comes before starting so that starting the level runs BuildArea. The lambda
        // captures scoutPosition, so a later restart of the scene, as in the second test, builds
        // the scout in the same place.
        EngineHost.RegisterScene(Scenes.firstLevel, () => BuildArea(scoutPosition));
        EngineHost.StartScene(Scenes.firstLevel);
    }

    private static void Put(Vector3 position, Vector3 velocity)
    {
        // Looks up the marble by its MarbleControl component each time, because a scene restart
        // replaces it.
        Rigidbody ball = Object.FindObjectOfType<MarbleControl>().GetComponent<Rigidbody>();
        ball.position = position;
        ball.velocity = velocity;
    }

    private int Shown(int i, int j)
    {
        // Returns -1 when the tile shows a texture that is not in the array.
        return System.Array.IndexOf(mines.textures, tiles[i, j].GetComponent<Renderer>().material.mainTexture);
    }

    private void AssertAlarm(bool on)
    {
        Assert.Equal(on ? 1 : 0, network.music.GetClipNumber());
        Assert.Equal(on, gun.spotlight.enabled);
        // Door sides are compared exactly, so they must have fully arrived at 0 or ±4 when this is
        // called.
        Assert.Equal(on ? 0 : 4, door.posSide.localPosition.x);
        Assert.Equal(on ? 0 : -4, door.negSide.localPosition.x);
    }

    [Fact]
    public void AScoutSeeingTheMarbleOrAMineSteppedOnSetsOffTheAlarmForFiveSeconds()
    {
        Start(new Vector3(0, 5, -6));
        // Fixes Unity's random seed, so the minefield layout, and therefore the tile that ends the
        // walk below, repeat on every run.
        Random.InitState(9);
        // The scout starts above and behind the marble's spawn, so within 20 frames the marble is
        // seen.
        EngineHost.Frames(20);
        AssertAlarm(true);
        Assert.Same(network.music.clips[1].clip, network.music.GetComponent<AudioSource>().clip);
        Assert.True(network.firstCaughtVO.GetComponent<AudioSource>().isPlaying);
        EngineHost.Frames(60);
        Assert.NotNull(GameObject.Find("Big Bullet(Clone)"));

        // Out of sight on the first tile of the minefield (always clear), the alarm stops five
        // seconds after the last sighting
        Put(new Vector3(32, 0.5f, 32), Vector3.zero);
        // The two waits, 290 and 320 frames, bracket the five-second timeout measured from when
        // the marble left the scout's view.
        EngineHost.Frames(290);
        AssertAlarm(true);
        EngineHost.Frames(30);
        AssertAlarm(false);
        // 0 means the first tile has no mines around it.
        Assert.Equal(0, Shown(0, 0));

        // Walking the minefield tile by tile until a mine goes off
        int stepped = 0;
        // stepped % 9 runs fastest, so the walk goes along i first. Step 1 is [1, 0], step 9 is
        // [0, 1] and step 80 is [8, 8]. The loop stops as soon as the alarm music starts, or after
        // all 80 other tiles.
        while (network.music.GetClipNumber() == 0 && stepped < 80)
        {
            stepped++;
            // The marble is placed 0.4 above the tile centre with no velocity, and then gets 10
            // frames to land before the alarm is checked.
            Put(tiles[stepped % 9, stepped / 9].transform.position + Vector3.up * 0.4f, Vector3.zero);
            EngineHost.Frames(10);
        }
        // The tile that ended the loop must show the mine texture.
        Assert.Equal(9, Shown(stepped % 9, stepped / 9));
        EngineHost.Frames(20);
        AssertAlarm(true);
        // A mine keeps the alarm on for the same five seconds as a sighting.
        EngineHost.Frames(310);
        AssertAlarm(false);
    }

    [Fact]
    public void AScoutDiesWhenTheMarbleHitsItsBodyAndABulletOnlyTurnsTheScouts()
    {
        Start(new Vector3(10, 3, 10));
        EngineHost.Frames(10);
        Scout scout = network.scouts[0];
        // A marble bullet falls from 1.5 units above the scout's body straight onto it.
        GameObject bullet = Object.Instantiate(EnemyTests.Bullet("MarbleBullet"), scout.body.position + Vector3.up * 1.5f, Quaternion.identity);
        bullet.GetComponent<Rigidbody>().velocity = Vector3.down * 10;
        EngineHost.Frames(10);
        // The bullet switches the music, but the spotlight stays off, the door stays open and the
        // scout survives.
        Assert.Equal(1, network.music.GetClipNumber());
        Assert.False(gun.spotlight.enabled);
        Assert.Equal(4, door.posSide.localPosition.x);
        // Unity's overloaded == makes a destroyed object compare equal to null. So this checks the
        // scout still exists, and the later check confirms it was destroyed.
        Assert.True(scout != null);

        Object.Destroy(bullet);
        // The bullet is removed first, so only the marble, dropped the same way, can hit the body.
        Put(scout.body.position + Vector3.up * 1.5f, Vector3.down * 10);
        EngineHost.Frames(150);
        Assert.True(scout == null);
        Assert.Equal(10, IonInventory.instance.GetScore());

        SaveSystem.SaveGame();
        SaveSystem.SetSaveNumber(0);
        // After saving and restarting the level, no scout is built and the score stays at 10, so
        // the kill is kept in the save.
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Frame();
        Assert.Null(Object.FindObjectOfType<Scout>());
        Assert.Equal(10, IonInventory.instance.GetScore());
    }

    [Fact]
    public void AScoutDoesNotSeeAMarbleBehindAWallOrOutsideItsCone()
    {
        Start(new Vector3(0, 5, -6));
        GameObject wall = null;
        EngineHost.Build(() =>
        {
            wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0, 2.5f, -3);
            // The wall is 6 wide, 5 tall and 0.4 deep at z -3. It stands between the scout at z -6
            // and the spawn, so for 60 frames nothing is seen.
            wall.AddComponent<BoxCollider>().size = new Vector3(6, 5, 0.4f);
        });
        EngineHost.Frames(60);
        Assert.Equal(0, network.music.GetClipNumber());

        Object.Destroy(wall);
        // With the wall gone, a marble at z -3.2 is close below the scout but still unseen,
        // because it is outside the cone. At z 0 in the next step it is seen within 10 frames.
        Put(new Vector3(0, 0.2f, -3.2f), Vector3.zero);
        EngineHost.Frames(60);
        Assert.Equal(0, network.music.GetClipNumber());

        Put(new Vector3(0, 0.2f, 0), Vector3.zero);
        EngineHost.Frames(10);
        Assert.Equal(1, network.music.GetClipNumber());
    }

    [Fact]
    public void TheFirstTileIsClearAndEveryOtherTileCountsTheMinesAroundIt()
    {
        Start(new Vector3(0, 5, 30));
        Random.InitState(9);
        EngineHost.Frames(5);
        // The first tile hit is [2, 7]. It must not set off the alarm.
        mines.HitTile(tiles[2, 7], Vector3.zero);
        Assert.Equal(0, network.music.GetClipNumber());
        foreach (MinesweeperTile tile in tiles)
        {
            // Hitting every tile reveals the whole field. The first tile has already been hit, so
            // its count stays as it was.
            mines.HitTile(tile, Vector3.zero);
        }
        int mineCount = 0;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                int around = 0;
                for (int o = -1; o <= 1; o++)
                {
                    for (int p = -1; p <= 1; p++)
                    {
                        // Counts mines in the 3×3 block around [i, j], skipping cells that fall
                        // off the grid. The tile itself is included, but in the else branch it is
                        // not a mine, so it adds nothing.
                        if (i + o >= 0 && i + o < 9 && j + p >= 0 && j + p < 9 && Shown(i + o, j + p) == 9)
                        {
                            around++;
                        }
                    }
                }
                if (Shown(i, j) == 9)
                {
                    mineCount++;
                    // No mine may lie in the 3×3 block around the first tile, so that tile always
                    // reveals 0.
                    Assert.False(System.Math.Abs(i - 2) <= 1 && System.Math.Abs(j - 7) <= 1);
                }
                else
                {
                    Assert.Equal(around, Shown(i, j));
                }
            }
        }
        Assert.InRange(mineCount, 1, 15);
        // Revealing all the tiles also reveals mines, so the alarm is on by the end.
        Assert.Equal(1, network.music.GetClipNumber());
    }

    [Fact]
    public void ScoutsAndMeFollowTheirLoopOfMarkers()
    {
        Scout scout = null;
        Me me = null;
        EngineHost.Build(() =>
        {
            ScoutMarker a = new GameObject("Marker A").AddComponent<ScoutMarker>();
            ScoutMarker b = new GameObject("Marker B").AddComponent<ScoutMarker>();
            // A and B are 10 units apart along x and each is the other's successor, so the path
            // shuttles between x 0 and x 10 with 2 seconds for each leg.
            a.transform.position = new Vector3(0, 10, 40);
            b.transform.position = new Vector3(10, 10, 40);
            a.successor = b;
            b.successor = a;
            a.secondsToNext = b.secondsToNext = 2;
            scout = Scout(a.transform.position);
            scout.path = a;
            me = new GameObject("Me").AddComponent<Me>();
            me.transform.position = a.transform.position + Vector3.up * 5;
            // Me has no gravity and starts 5 units above marker A, so only its path moves it.
            me.gameObject.AddComponent<Rigidbody>().useGravity = false;
            me.beams = new GameObject("Beams").transform;
            me.propellor = Child(me.gameObject, "Propellor").transform;
            me.path = a;
        });
        EngineHost.Frames(90);
        // After 90 frames the scout is at about x 7.5, heading toward B. After 120 more it is at
        // about 2.5, on the way back. Me stays within one unit of the same x.
        Assert.Equal(7.5f, scout.transform.position.x, 1);
        Assert.InRange(me.transform.position.x, 6.5f, 8.5f);
        // The beams transform is not parented to Me, yet it sits exactly at Me's position, so
        // something places it there every frame.
        Assert.Equal(me.transform.position, me.beams.position);
        EngineHost.Frames(120);
        Assert.Equal(2.5f, scout.transform.position.x, 1);
        Assert.InRange(me.transform.position.x, 1.5f, 3.5f);
    }
}
