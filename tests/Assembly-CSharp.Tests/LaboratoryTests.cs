/*
 * Builds laboratory pieces from bare parts and checks each one. The pieces are a 3x3 room layout
 * whose tiles a button rotates, with the marble moving between rooms and a portal carried along
 * with its room. They also include music that crossfades by room, lasers bent into receptacles
 * that open the boss door, and switches, moving platforms and a lamp. Lab fills the rooms and
 * tiles fields that the first two tests share, and on and off are the two materials the pieces
 * switch between.
 */
using UnityEngine;
using Xunit;

public class LaboratoryTests : MachineTest
{
    /// <summary>
    /// These are set by Lab, and only the tests that call it use them.
    /// </summary>
    private LabRoomManagement rooms;
    private LabTileController tiles;

    /// <summary>Nine rooms with exits on every side in a 3x3 layout, and the tiles of the layout map.</summary>
    private void Lab()
    {
        rooms = Part<LabRoomManagement>("Rooms", Vector3.zero);
        rooms.labRooms = new LabRoomManagement.LabRoom[9];
        // Room numbers are listed by position, row by row, starting in order from 1 to 9.
        rooms.roomsByPosition = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        for (int i = 0; i < 9; i++)
        {
            rooms.labRooms[i] = new LabRoomManagement.LabRoom { room = new GameObject("Room " + (i + 1)), hasNorthExit = true, hasEastExit = true, hasSouthExit = true, hasWestExit = true };
        }
        // There is one empty room per side, in the order N, E, S, W.
        rooms.emptyRooms = new[] { new GameObject("N"), new GameObject("E"), new GameObject("S"), new GameObject("W") };
        rooms.portalNetwork = new GameObject("Portals").AddComponent<PortalNetwork>();
        rooms.ambientSource = rooms.GetComponent<AudioSource>();

        tiles = Part<LabTileController>("Tiles", new Vector3(0, 0, 60));
        tiles.tilesByIndex = new Transform[9];
        for (int i = 0; i < 9; i++)
        {
            tiles.tilesByIndex[i] = Part<MeshRenderer>("Tile " + (i + 1), Vector3.zero, tiles.transform).transform;
        }
        tiles.tileReadingOrder = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        tiles.management = rooms;
        tiles.offMaterial = off;
        tiles.onMaterial = on;
        tiles.safetyButton = Part<PortalButton>("Safety", new Vector3(0, 0, 80));
        tiles.safetyButton.glass = Shown("Safety Glass");
    }

    [Fact]
    public void AButtonRotatesTheTilesAndTheMarbleCrossesRooms()
    {
        Lab();
        LaboratoryButton button = Box<LaboratoryButton>("Button", new Vector3(0, 0.5f, 5), new Vector3(2, 1, 2));
        button.GetComponent<Collider>().isTrigger = true;
        button.glass = Shown("Glass");
        button.offMaterial = off;
        button.onMaterial = on;
        // Rotating positions 0, 1 and 2 turns 1, 2, 3 into 3, 1, 2, as asserted below.
        button.callback.AddListener(() => tiles.RotateTiles("0 1 2"));
        tiles.buttons = new[] { button };
        int safety = 0;
        tiles.safetyButton.callback.AddListener(() => safety++);
        LabPortalParenting portal = Box<LabPortalParenting>("Portal", new Vector3(5, 1, 0), new Vector3(1, 1, 1));
        portal.parentRoom = rooms.labRooms[8].room.transform;
        rooms.portalNetwork.portals.Add(portal.gameObject.AddComponent<PortalTrigger>());
        EngineHost.Frames(2);
        Assert.Equal(10000f, portal.transform.position.y);

        Put(new Vector3(0, 0.2f, 5));
        EngineHost.Frames(10);
        // One press rotates the first row, shows the lit glass and also fires the safety button's
        // callback once.
        Assert.Equal(new[] { 3, 1, 2, 4, 5, 6, 7, 8, 9 }, rooms.roomsByPosition);
        Assert.Same(on, button.glass.sharedMaterial);
        Assert.Equal(1, safety);
        EngineHost.Frames(30);
        // Tile 3 ends at (-4, -0.5, 4), and the glass goes back to off after the rotation.
        Assert.Equal(new Vector3(-4, -0.5f, 4), tiles.tilesByIndex[2].localPosition);
        Assert.Same(off, button.glass.sharedMaterial);
        // Solving room 3 lights Tile 3, which is at index 2.
        rooms.SetSolved(3);
        EngineHost.Frame();
        Assert.Same(on, tiles.tilesByIndex[2].GetComponent<Renderer>().sharedMaterial);

        // x 21 puts the marble in room 2. Room 4 is switched off and room 9 is placed at (40, 0,
        // 40).
        Put(new Vector3(21, 0.2f, 0));
        EngineHost.Frames(2);
        Assert.Equal(2, rooms.GetRoomNumber());
        Assert.False(rooms.labRooms[3].room.activeSelf);
        Assert.Equal(new Vector3(40, 0, 40), rooms.labRooms[8].room.transform.position);
        // This is the portal's starting offset (5, 1, 0) from its room, added to room 9's position
        // (40, 0, 40).
        Assert.Equal(new Vector3(45, 1, 40), portal.transform.position);

        // With the portal enabled, the respawn and the space press end with the marble in room 9
        // near z 41 and room 1 switched off.
        portal.GetComponent<PortalTrigger>().enabled = true;
        marble.Explode();
        EngineHost.Frames(100);
        Press(2, "space");
        EngineHost.Frames(2);
        Assert.Equal(9, rooms.GetRoomNumber());
        Assert.Equal(41f, body.position.z, 2);
        Assert.False(rooms.labRooms[0].room.activeSelf);
    }

    [Fact]
    public void TheLabMusicFollowsTheRoom()
    {
        Lab();
        LabMusicAndAmbience music = Part<LabMusicAndAmbience>("Lab Music", Vector3.zero);
        music.lrm = rooms;
        AudioSource[] sources = new AudioSource[2];
        for (int i = 0; i < 2; i++)
        {
            sources[i] = new GameObject("Lab Music " + i).AddComponent<AudioSource>();
            sources[i].clip = LevelScene.Clip("lab", 100);
            sources[i].Play();
        }
        music.music1 = sources[0];
        music.music2 = sources[1];
        EngineHost.Frames(30);
        // In the first room, only music1 plays at full volume.
        Assert.Equal(1f, sources[0].volume);

        Put(new Vector3(21, 0.2f, 0));
        EngineHost.Frames(30);
        // Partway through the switch to room 2, music2 is between 0.6 and 0.8 volume and runs
        // ahead of music1 by the given sample range. Forty frames later the fade is complete.
        Assert.InRange(sources[1].volume, 0.6f, 0.8f);
        Assert.InRange(sources[1].timeSamples - sources[0].timeSamples, 1992200, 1992400);
        EngineHost.Frames(40);
        Assert.Equal(0f, sources[0].volume);
        Assert.Equal(1f, sources[1].volume);
        Assert.Equal(1f, rooms.ambientSource.volume);
    }

    private static LaboratoryLaser Laser(Vector3 position, float yaw)
    {
        LaboratoryLaser laser = Part<LaboratoryLaser>("Laser", position);
        // Yaw 180 turns the laser's forward to -z, and yaw 90 turns it to +x.
        laser.transform.rotation = Quaternion.Euler(0, yaw, 0);
        laser.gameObject.AddComponent<MeshFilter>();
        return laser;
    }

    private static void Receptacle(Vector3 position, System.Action<bool> set)
    {
        LaserReceptacle receptacle = Box<LaserReceptacle>("Receptacle", position, Vector3.one);
        // set receives true when the receptacle turns on and false when it turns off.
        receptacle.onCallback.AddListener(() => set(true));
        receptacle.offCallback.AddListener(() => set(false));
    }

    [Fact]
    public void LasersBentIntoTheirReceptaclesOpenTheBossDoorUntilOneIsBlockedOrTheBossFightBegins()
    {
        LabBossDoor door = Part<LabBossDoor>("Boss Door", new Vector3(0, 0, -20));
        door.left1 = In(door.transform);
        door.left2 = In(door.transform);
        door.left3 = In(door.transform);
        door.right1 = In(door.transform);
        door.right2 = In(door.transform);
        door.right3 = In(door.transform);
        door.firstOpenCutscene = Part<Cutscene>("Door Scene", new Vector3(0, 5, -30));
        door.firstOpenCutscene.length = 1;
        // The receptacles at x 10, 20 and 30 feed the door's three laser inputs.
        Receptacle(new Vector3(10, 1, 0), door.SetLaser1);
        Receptacle(new Vector3(20, 1, 0), door.SetLaser2);
        Receptacle(new Vector3(30, 1, 0), door.SetLaser3);
        // These lasers at z 10 with yaw 180 point straight at the receptacles at x 20 and x 30.
        Laser(new Vector3(20, 1, 10), 180);
        Laser(new Vector3(30, 1, 10), 180);
        // This laser points along +x at the redirect block at (10, 1, 10), and the field at z 5
        // lies between the block and the receptacle at x 10.
        LaboratoryLaser bent = Laser(new Vector3(0, 1, 10), 90);
        Box<LaserRedirectBlock>("Block", new Vector3(10, 1, 10), new Vector3(2, 2, 2));
        GameObject field = Box<SonicSurface>("Field", new Vector3(10, 1, 5), new Vector3(2, 2, 0.2f)).gameObject;
        field.GetComponent<SonicSurface>().isForceField = true;
        LabForceFieldSaver saver = Part<LabForceFieldSaver>("Field Saver", Vector3.zero);
        saver.field = field;
        saver.indicator = Shown("Indicator");
        saver.indicatorOffMaterial = off;
        EngineHost.Frames(2);
        Mesh mesh = bent.GetComponent<MeshFilter>().mesh;
        // The mesh has 44 vertices with the field active and 36 once it is switched off.
        Assert.Equal(44, mesh.vertices.Length);
        EngineHost.Frames(50);
        Assert.Equal(0f, door.right1.localPosition.x);
        EngineHost.Frames(80);
        // After 130 frames the door is open, with right1 at 5.4 and right3 at 1.8.
        Assert.Equal(5.4f, door.right1.localPosition.x, 3);
        Assert.Equal(1.8f, door.right3.localPosition.x, 3);
        Assert.Equal("True", door.Save());

        saver.Deactivate();
        // Saving and loading the deactivated saver keeps the field off and the indicator off.
        saver.Load(saver.Save());
        Assert.False(field.activeSelf);
        Assert.Same(off, saver.indicator.sharedMaterial);
        EngineHost.Frame();
        Assert.Equal(36, mesh.vertices.Length);

        // The crate sits between the laser at x 20 and its receptacle, which closes the door, and
        // removing it reopens the door within 3 frames.
        GameObject crate = Box<Transform>("Crate", new Vector3(20, 1, 5), Vector3.one).gameObject;
        EngineHost.Frames(75);
        Assert.Equal(0f, door.right1.localPosition.x);
        Object.Destroy(crate);
        EngineHost.Frames(3);
        Assert.True(door.right1.localPosition.x > 0);

        // Entering the boss fight closes the door, and the respawn clears IsInBoss so the door
        // opens again.
        door.SetInBoss(true);
        EngineHost.Frames(70);
        Assert.Equal(0f, door.right1.localPosition.x);
        marble.Explode();
        EngineHost.Frames(100);
        Assert.False(door.IsInBoss());
        Assert.True(door.right1.localPosition.x > 0);
    }

    [Fact]
    public void AReceptacleBlockedWithinASecondOfItsFirstLaserStaysOff()
    {
        bool lit = false;
        Receptacle(new Vector3(0, 1, 0), v => lit = v);
        Laser(new Vector3(0, 1, 10), 180);
        EngineHost.Frames(10);
        // The crate goes between the laser and the receptacle 10 frames after the laser starts.
        Box<Transform>("Crate", new Vector3(0, 1, 5), Vector3.one);
        EngineHost.Frames(90);
        Assert.False(lit);
    }

    [Fact]
    public void SwitchesMovePlatformsAndTheLampFlickersOn()
    {
        LabToggleButton toggle = Part<LabToggleButton>("Toggle", new Vector3(0, 0, 40));
        toggle.glass = Shown("Toggle Glass");
        toggle.leftMaterial = off;
        toggle.rightMaterial = on;
        LabFlipWalkway walkway = Part<LabFlipWalkway>("Walkway", new Vector3(10, 0, 40));
        LabRisingWall wall = Part<LabRisingWall>("Wall", new Vector3(20, 0, 40));
        wall.wall = In(wall.transform);
        int toggles = 0;
        toggle.toggleCallback.AddListener(() => toggles++);
        toggle.toggleCallback.AddListener(walkway.Toggle);
        toggle.toggleCallback.AddListener(wall.Toggle);
        LabStairPlatform stair = Part<LabStairPlatform>("Stair", new Vector3(40, 0, 40));
        stair.platform = In(stair.transform);
        stair.delay = 0.5f;
        LabPistonPusher piston = Part<LabPistonPusher>("Piston", new Vector3(50, 10, 40));
        piston.wall = Box<Rigidbody>("Piston Wall", new Vector3(50, 2, 40), Vector3.one);
        piston.wall.isKinematic = true;
        Transform rails = Part("Rails", new Vector3(60, 5, 40)).transform;
        LabRailPlatform rail = Part<LabRailPlatform>("Rail", Vector3.zero, rails);
        rail.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        rail.magnitude = 4;
        rail.period = 2;
        LabFastPlatform fast = Part<LabFastPlatform>("Fast", Vector3.zero, rails);
        fast.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        fast.phase = 0.745f;
        LabLamp lamp = Box<LabLamp>("Lamp", new Vector3(0, 0.5f, 3), new Vector3(2, 1, 2));
        lamp.GetComponent<Collider>().isTrigger = true;
        lamp.lamp1 = Shown("Lamp 1");
        lamp.lamp2 = Shown("Lamp 2");
        lamp.lamp1Material = on;
        lamp.lamp2Material = on;
        lamp.offMaterial = off;
        lamp.light = new GameObject("Lamp Light").AddComponent<Light>();
        EngineHost.Frames(2);
        // In the starting state the walkway is at about -148 degrees, the wall at -4, the piston
        // wall at 2 and the lamp dark. The Quaternion.Angle check under 0.1 allows for small float
        // error.
        Assert.True(Quaternion.Angle(Quaternion.Euler(-147.9946f, 0, 0), walkway.transform.localRotation) < 0.1f);
        Assert.Equal(-4f, wall.wall.localPosition.y);
        Assert.Equal(2f, piston.wall.position.y, 3);
        Assert.False(lamp.light.enabled);

        toggle.ActivateRight();
        // A second ActivateRight while already on the right does nothing, so toggles stays at 1.
        toggle.ActivateRight();
        stair.Activate();
        piston.Activate();
        Put(new Vector3(0, 0.2f, 3));
        EngineHost.Frames(3);
        // The lamp flickers: it is lit after 3 frames, dark 6 frames later, and lit again by the
        // end.
        Assert.True(lamp.light.enabled);
        EngineHost.Frames(6);
        Assert.False(lamp.light.enabled);
        EngineHost.Frames(21);
        Assert.Equal(1, toggles);
        Assert.Same(on, toggle.glass.sharedMaterial);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-32.0054f, 0, 0), walkway.transform.localRotation) < 0.1f);
        Assert.Equal(-8f, wall.wall.localPosition.y);
        Assert.Equal(0f, stair.platform.localPosition.x);
        // The rail platform's x of 64 is the rails' 60 plus its magnitude of 4.
        Assert.Equal(64f, rail.transform.position.x, 1);
        Assert.Equal(-50f, fast.transform.localPosition.x, 1);
        EngineHost.Frames(20);
        Assert.Equal(6f, piston.wall.position.y, 3);
        // With its delay of 0.5, the stair is still at 0 at first, and 20 frames later it is at
        // 1.8.
        Assert.Equal(1.8f, stair.platform.localPosition.x);
        Assert.Equal(-4f, fast.transform.localPosition.z, 2);
        Assert.True(fast.GetComponent<AudioSource>().volume > 0.1f);
        Assert.True(lamp.light.enabled);
        Assert.Same(on, lamp.lamp2.sharedMaterial);

        // Going left fires the toggle again, and the wall returns to -4.
        toggle.ActivateLeft();
        EngineHost.Frames(30);
        Assert.Equal(2, toggles);
        Assert.Equal(-4f, wall.wall.localPosition.y);
    }
}
