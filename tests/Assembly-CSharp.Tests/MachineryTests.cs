/*
 * Runs level machinery inside the first level that LevelTest builds: each test assembles parts
 * with the MachineTest helpers, places the marble with Put, steps frames or holds keys with Press,
 * then checks positions, materials, sounds and callbacks. The tests cover the ethereal scanner and
 * platform, the hyperbolic shader and global scale, the resizer, the tower elevator with its
 * buttons, the datacenter cranks, wire puzzles and map, and the fans, servers and ceiling.
 */
using UnityEngine;
using Xunit;

public class MachineryTests : MachineTest
{
    [Fact]
    public void TheEtherealPlatformIsSolidWhereTheScanIsBright()
    {
        // The pillar stands 10 units along z from the eye and spans heights -1.5 to 7.5, covering
        // the eye's height of 4.5.
        Box<Transform>("Pillar", new Vector3(0, 3, 20), new Vector3(4, 9, 4));
        EtherealScanner scanner = Part<EtherealScanner>("Scanner", Vector3.zero);
        scanner.viewBasis = Part("Eye", new Vector3(0, 4.5f, 10)).transform;
        EtherealTelevision tv = Part<EtherealTelevision>("Television", Vector3.zero);
        tv.gameObject.AddComponent<MeshRenderer>().sharedMaterial = off;
        tv.scanner = scanner;
        EtherealPlatform platform = Box<EtherealPlatform>("Platform", new Vector3(30, 5, 0), new Vector3(1, 1, 0.1f));
        // Rotating 90 degrees about x turns the thin 0.1 side vertical, so with scale 10 the
        // platform is a 10 by 10 slab at height 5 spanning x 25 to 35 and z -5 to 5.
        platform.transform.rotation = Quaternion.Euler(90, 0, 0);
        platform.transform.localScale = new Vector3(10, 10, 1);
        // The scan pixels are later copied into this 192 by 128 mask, so pixel (96, 64) is the
        // centre of both.
        platform.maskTexture = new RenderTexture(192, 128, 0);
        EngineHost.Frames(2);
        Texture2D scan = scanner.GetScanTexture();
        // The television is expected to show the scanner's texture as its emission map.
        Assert.Same(scan, tv.GetComponent<Renderer>().material.GetTexture("_EmissionMap"));

        scanner.Activate();
        EngineHost.Frames(130);
        // After activation and 130 frames the centre pixel reads about 0.83 in red, while pixel
        // (96, 120) stays black.
        Assert.Equal(0.83f, scan.GetPixel(96, 64).r, 2);
        Assert.Equal(Color.black, scan.GetPixel(96, 120));
        scan.pixels.CopyTo(platform.maskTexture.pixels, 0);
        scanner.enabled = false;
        // Dropped over the platform centre, the marble is expected to come to rest on it at about
        // 5.25.
        Put(new Vector3(30, 5.5f, 0));
        EngineHost.Frames(30);
        Assert.True(platform.GetComponent<Collider>().enabled);
        Assert.Equal(5.25f, body.position.y, 1);

        // At z -4.4, near the slab's edge, the test expects the copied mask to switch the collider
        // off, so the marble falls below 1.
        Put(new Vector3(30, 5.3f, -4.4f));
        EngineHost.Frames(60);
        Assert.False(platform.GetComponent<Collider>().enabled);
        Assert.True(body.position.y < 1);
    }

    /// <summary>
    /// Links an UpdateHyperShader to an observer, a geometry root and the marble's body; callers
    /// add shaders or move the observer afterwards.
    /// </summary>
    private UpdateHyperShader Hyper(Transform observer, Transform geometry)
    {
        UpdateHyperShader hyper = Part<UpdateHyperShader>("Hyper", Vector3.zero);
        hyper.observer = observer;
        hyper.geometryBase = geometry;
        hyper.marbleBody = body;
        return hyper;
    }

    [Fact]
    public void TheHeightWarpsTheGeometryAndTheMarblesPath()
    {
        Shader warp = Shader.Find("Hyperbolic");
        MeshRenderer wall = Part<MeshRenderer>("Wall", new Vector3(5, 0, 50));
        wall.sharedMaterial = new Material(warp);
        wall.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        MeshRenderer plain = Part<MeshRenderer>("Plain", new Vector3(-5, 0, 50));
        plain.sharedMaterial = off;
        Transform observer = Part("Observer", Vector3.zero).transform;
        Transform geometry = Part("Geometry", new Vector3(10, 0, 0)).transform;
        UpdateHyperShader hyper = Hyper(observer, geometry);
        hyper.shaders.Add(warp);
        // Only renderers whose material uses a listed shader are expected to get an
        // UpdateMyShader, so the wall gets one and the plain renderer does not.
        hyper.gameObject.AddComponent<AddShaderUpdate>().MakeShaderComponents();
        Assert.NotNull(wall.GetComponent<UpdateMyShader>());
        Assert.Null(plain.GetComponent<UpdateMyShader>());
        EngineHost.Frames(2);
        Assert.Equal(10000f, wall.GetComponent<MeshFilter>().mesh.bounds.size.x);

        // At observer height 20 the geometry root is expected to scale by e on x and z and move
        // from x 10 to 10e, about 27.18, with the observer passed to the wall material with w 1.
        observer.position = new Vector3(0, 20, 0);
        EngineHost.Frames(3);
        Assert.Equal(new Vector3(Mathf.Exp(1), 1, Mathf.Exp(1)), geometry.localScale);
        Assert.Equal(10 * Mathf.Exp(1), geometry.position.x, 3);
        Assert.Equal(new Vector4(0, 20, 0, 1), wall.material.GetVector("_Observer"));

        // Rolling along x with the observer at height 20 is expected to give the marble an upward
        // velocity above 0.3 within three frames.
        body.velocity = new Vector3(8, 0, 0);
        EngineHost.Frames(3);
        Assert.True(body.velocity.y > 0.3f);

        // A global scale of 0.5 is expected to return to 1 within 100 frames of the marble
        // exploding.
        hyper.SetGlobalScale(0.5f);
        marble.Explode();
        EngineHost.Frames(100);
        Assert.Equal(1f, hyper.GetGlobalScale());
    }

    [Fact]
    public void TheResizerScalesWithHorizontalUntilAJump()
    {
        // Here the observer is the marble itself.
        UpdateHyperShader hyper = Hyper(marble.transform, Part("Geometry", Vector3.zero).transform);
        Resizer resizer = Part<Resizer>("Resizer", new Vector3(0, 0, 10));
        resizer.marbleSnap = Part("Snap", new Vector3(0, 0.2f, 10)).transform;
        resizer.cage = Part("Cage", new Vector3(0, 0, 10)).transform;
        resizer.twistSource = resizer.cage.GetComponent<AudioSource>();
        resizer.biggerClip = LevelScene.Clip("bigger", 1);
        resizer.smallerClip = LevelScene.Clip("smaller", 1);
        Box<ResizerMesh>("Resizer Mesh", new Vector3(0, 0, 3), Vector3.one).resizer = resizer;
        EngineHost.Frames(2);
        // The cage starts at 0.2 on x.
        Assert.Equal(0.2f, resizer.cage.localScale.x, 3);

        // Dropped onto the trigger box at z 3, the marble is expected to be carried to the snap
        // point at z 10 within 40 frames.
        Put(new Vector3(0, 1.5f, 3));
        EngineHost.Frames(40);
        Assert.Equal(10f, body.position.z, 2);
        // Holding d for 70 frames grows the cage to 1 and brings the global scale to 0.2 with the
        // bigger clip; holding a for 20 frames loads the smaller clip with the scale between 0.22
        // and 0.4, and 40 idle frames return it to 0.2.
        Press(70, "d");
        Assert.Equal(1f, resizer.cage.localScale.x, 3);
        Assert.Equal(0.2f, hyper.GetGlobalScale(), 3);
        Assert.Same(resizer.biggerClip, resizer.twistSource.clip);
        Press(20, "a");
        Assert.Same(resizer.smallerClip, resizer.twistSource.clip);
        Assert.InRange(hyper.GetGlobalScale(), 0.22f, 0.4f);
        EngineHost.Frames(40);
        Assert.Equal(0.2f, hyper.GetGlobalScale(), 3);

        // A jump is expected to launch the marble upward faster than 5.
        Press(2, "space");
        EngineHost.Frames(2);
        Assert.True(body.velocity.y > 5);
    }

    [Fact]
    public void TowerButtonsRaiseTheElevator()
    {
        TowerElevator elevator = Box<TowerElevator>("Elevator", new Vector3(10, 0, 0), new Vector3(2, 0.2f, 2));
        elevator.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        elevator.oneShotSource = elevator.GetComponent<AudioSource>();
        elevator.b1 = LevelScene.Clip("b1", 1);
        elevator.b4 = LevelScene.Clip("b4", 1);
        HoroForcePane pane = Part<HoroForcePane>("Pane", Vector3.zero);
        pane.forcePane = Part("Force Field", new Vector3(10, 40, 0)).transform;
        EngineHost.Frames(2);
        // With the marble on the elevator, 200 frames are expected to lift it to height 32 with
        // the marble riding above 31.
        Put(new Vector3(10, 0.5f, 0));
        EngineHost.Frames(200);
        Assert.Equal(32f, elevator.transform.position.y, 2);
        Assert.True(body.position.y > 31);

        // Five buttons, each activated twice, record only five shots, b4 for the fourth and b1
        // otherwise, so a repeated Activate on the same button adds no second sound.
        for (int i = 0; i < 5; i++)
        {
            HoroTowerButton button = Part<HoroTowerButton>("Tower Button", Vector3.zero);
            button.renderer = Shown("Tower Glass");
            button.onMaterial = on;
            button.elevator = elevator;
            button.Activate();
            button.Activate();
            Assert.Same(on, button.renderer.sharedMaterial);
        }
        Assert.Equal(new[] { "b1", "b1", "b1", "b4", "b1" }, elevator.oneShotSource.oneShots.ConvertAll(shot => shot.clip.name));
        // Deactivating the pane hides its force field and lets the elevator rise on to height 64
        // with the marble.
        pane.Deactivate();
        EngineHost.Frames(200);
        Assert.Equal(64f, elevator.transform.position.y, 2);
        Assert.True(body.position.y > 63);
        Assert.False(pane.forcePane.gameObject.activeSelf);
    }

    /// <summary>
    /// Builds a crank at z 40 whose handle has no gravity or angular drag and may spin up to 50
    /// radians per second, with one telescope child; wind and finish share one clip.
    /// </summary>
    private static TurnThing Crank(float x)
    {
        TurnThing crank = Part<TurnThing>("Crank", new Vector3(x, 0, 40));
        crank.turnyBit = Box<Rigidbody>("Handle", new Vector3(x, 2, 40), Vector3.one);
        crank.turnyBit.useGravity = false;
        crank.turnyBit.angularDrag = 0;
        crank.turnyBit.maxAngularVelocity = 50;
        crank.telescopes = new[] { In(crank.transform) };
        crank.wind = crank.finish = LevelScene.Clip("wind", 1);
        return crank;
    }

    /// <summary>
    /// Builds a wire puzzle with a kinematic body and a flat 2 by 0.2 by 2 box piece at each given
    /// position, solved at turns { 1, 2 }.
    /// </summary>
    private static WirePuzzlePieces Wires(params Vector3[] pieces)
    {
        WirePuzzlePieces wires = null;
        EngineHost.Build(() =>
        {
            wires = Part<WirePuzzlePieces>("Wires", Vector3.zero);
            wires.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            wires.pieces = System.Array.ConvertAll(pieces, at => Box<Transform>("Piece", at, new Vector3(2, 0.2f, 2), wires.transform));
            wires.solvedTurns = new[] { 1, 2 };
        });
        return wires;
    }

    [Fact]
    public void SolvedCranksAndWiresLightTheDatacenterMap()
    {
        DatacenterMap map = Part<DatacenterMap>("Map", Vector3.zero);
        map.offMaterial = off;
        map.onMaterial = on;
        map.ramps = Shown("Ramps");
        map.fans = Shown("Fans");
        map.whirl1 = Shown("Whirl 1");
        map.whirl2 = Shown("Whirl 2");
        map.boss = Shown("Boss");
        map.rampPuzzle = Wires(new Vector3(20, 0.1f, 0), new Vector3(30, 0.1f, 0));
        map.fanPuzzle = Wires();
        DatacenterWhirlwind whirlwind = Part<DatacenterWhirlwind>("Whirlwind", Vector3.zero);
        whirlwind.parts = new GameObject("Whirl Parts");
        whirlwind.trig = new GameObject("Whirl Trigger");
        // Each crank is shared by the map and the whirlwind.
        map.northTT = whirlwind.northTT = Crank(0);
        map.southTT = whirlwind.southTT = Crank(10);
        EngineHost.Frames(2);
        // Unsolved, a crank's telescope sits at -4.6 on y.
        Assert.Equal(-4.6f, map.northTT.telescopes[0].localPosition.y, 3);

        // Spinning north at +40 about y solves it, raising its telescope to 0 and lighting whirl1,
        // while south, spun at -40, stays unsolved and the whirlwind parts stay inactive.
        map.northTT.turnyBit.angularVelocity = new Vector3(0, 40, 0);
        map.southTT.turnyBit.angularVelocity = new Vector3(0, -40, 0);
        EngineHost.Frames(100);
        Assert.True(map.northTT.GetSolved());
        Assert.False(map.southTT.GetSolved());
        Assert.Equal(0f, map.northTT.telescopes[0].localPosition.y, 3);
        Assert.Same(on, map.whirl1.sharedMaterial);
        Assert.Same(off, map.whirl2.sharedMaterial);
        Assert.False(whirlwind.parts.activeSelf);

        // Once south also turns positively, whirl2 lights, the whirlwind trigger activates, and
        // over the next 120 frames the boss material is expected to show both on and off.
        map.southTT.turnyBit.angularVelocity = new Vector3(0, 40, 0);
        EngineHost.Frames(100);
        Assert.Same(on, map.whirl2.sharedMaterial);
        Assert.True(whirlwind.trig.activeSelf);
        bool bossOn = false, bossOff = false;
        for (int i = 0; i < 120; i++)
        {
            EngineHost.Frame();
            bossOn |= map.boss.sharedMaterial == on;
            bossOff |= map.boss.sharedMaterial == off;
        }
        Assert.True(bossOn && bossOff);

        int wins = 0;
        map.rampPuzzle.winCallback.AddListener(() => wins++);
        // After three drops the piece at x 20 has been hit once and the one at x 30 twice,
        // matching solvedTurns { 1, 2 }, so ramps is on before the fourth; the fourth hit leaves
        // them at 90 and 180 degrees and the win callback runs once.
        float[] hits = { 20, 30, 30, 20 };
        for (int i = 0; i < 4; i++)
        {
            Assert.Same(i < 3 ? off : on, map.ramps.sharedMaterial);
            Put(new Vector3(hits[i], 1.5f, 0));
            EngineHost.Frames(40);
        }
        // The fan puzzle has no pieces and the fans renderer is expected to stay off.
        Assert.Same(off, map.fans.sharedMaterial);
        Assert.Equal(new[] { 90f, 180f }, System.Array.ConvertAll(map.rampPuzzle.pieces, piece => Mathf.Round(piece.eulerAngles.y)));
        Assert.Equal(1, wins);
    }

    [Fact]
    public void FansServersAndTheCeiling()
    {
        DatacenterFanBlades fan = Box<DatacenterFanBlades>("Fan", new Vector3(10, 0.5f, 0), new Vector3(3, 3, 0.5f));
        fan.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Box<ServerCabinet>("Server", new Vector3(20, 0.5f, 0), Vector3.one);
        CeilingExplode ceiling = Part<CeilingExplode>("Ceiling", new Vector3(0, 10, 30));
        ceiling.repeatX = ceiling.repeatZ = 1;
        ceiling.tilePrefab = EngineHost.Prefab("Ceiling Tile", tile =>
        {
            tile.AddComponent<BoxCollider>();
            tile.AddComponent<Rigidbody>().isKinematic = true;
            tile.AddComponent<ShrinkDestroy>();
        });
        int explosions = 0;
        ceiling.callback.AddListener(() => explosions++);
        EngineHost.Frames(2);
        Transform tiles = GameObject.Find("Ceiling Tiles").transform;
        // With a repeat of 1 each way the test expects 9 tile bodies under Ceiling Tiles.
        Assert.Equal(9, tiles.GetComponentsInChildren<Rigidbody>().Length);

        // Dropped onto the spinning fan, the marble is expected to be deactivated within 40
        // frames; after StopBlades the fan settles at -90 on x and a second drop leaves the marble
        // active.
        Put(new Vector3(10, 2, 0));
        EngineHost.Frames(40);
        Assert.False(marble.gameObject.activeSelf);
        EngineHost.Frames(100);
        fan.StopBlades();
        EngineHost.Frames(150);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 0), fan.transform.rotation) < 0.5f);
        Put(new Vector3(10, 2, 0));
        EngineHost.Frames(40);
        Assert.True(marble.gameObject.activeSelf);

        // Resting on the server for 60 frames is expected to raise the marble's temperature above
        // 0.1.
        Put(new Vector3(20, 1.5f, 0));
        EngineHost.Frames(60);
        Assert.True(MarbleTemperature.GetTemperature() > 0.1f);

        // Two Explode calls run the callback once; 160 frames later the fifth tile has dropped
        // below 9, and after 240 more no tile body remains.
        ceiling.Explode();
        ceiling.Explode();
        EngineHost.Frames(160);
        Assert.Equal(1, explosions);
        Assert.True(tiles.GetChild(4).position.y < 9);
        EngineHost.Frames(240);
        Assert.Empty(tiles.GetComponentsInChildren<Rigidbody>());
    }
}
