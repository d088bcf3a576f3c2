/*
 * Drives three level puzzles, with the marble standing on pads. A Klein puzzle projected in the
 * unit disk is steered by keys, a mountain door is solved by diagonal moves, and push blocks are
 * shoved by the marble. Each test builds its scene in EngineHost.Build and feeds input with Press
 * or the puzzle's own move methods. It then checks callbacks, lit parts, positions and the strings
 * returned by Save.
 */
using UnityEngine;
using Xunit;

public class PuzzleLevelTests : LevelTest
{
    // A box the marble rests on, so that its scripts get the marble's OnCollisionEnter
    static GameObject Pad(string name)
    {
        GameObject pad = new GameObject(name);
        // The pad is 0.2 thick, enough for the marble to rest on. It has no renderer, so callers
        // add one when they need it.
        pad.AddComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
        return pad;
    }

    static KleinPuzzle.TileData Tile(int wheel, float slot, int color)
    {
        // Wraps a wheel, slot and colour into a tile; the tests read back only the slot.
        return new KleinPuzzle.TileData { ws = new KleinPuzzle.WheelSlot(wheel, slot), color = color };
    }

    [Fact]
    public void TheProjectedKleinPuzzleTurnsItsWheelsWithTheSticksAndCallsBackWhenSolved()
    {
        int solved = 0, entered = 0;
        KleinPuzzle puzzle = null;
        PuzzleProjector projector = null;
        PuzzleProjectorSwitcher switcher = null;
        EngineHost.Build(() =>
        {
            GameObject wheel = new GameObject("Klein");
            MeshRenderer screen = wheel.AddComponent<MeshRenderer>();
            PuzzleTests.Sound(wheel);
            puzzle = wheel.AddComponent<KleinPuzzle>();
            // The tile starts in slot 1 of wheel 0 and the frame wants it in slot 2, so one whole
            // slot of turn on wheel 0 solves it.
            puzzle.initialTiles = new[] { Tile(0, 1, 0) };
            puzzle.frames = new[] { Tile(0, 2, 0) };
            puzzle.move = LevelScene.Clip("Move", 0.2f);
            puzzle.solve = LevelScene.Clip("Solve", 1);
            puzzle.callback.AddListener(() => solved++);
            puzzle.enterCallback.AddListener(() => entered++);
            wheel.AddComponent<KleinMesh>().filter = wheel.AddComponent<MeshFilter>();

            projector = new GameObject("Projector").AddComponent<PuzzleProjector>();
            PuzzleTests.Sound(projector.gameObject);
            projector.onoffSound = PuzzleTests.Sound(PuzzleTests.Part("On Off", projector.transform));
            projector.humSound = PuzzleTests.Sound(PuzzleTests.Part("Hum", projector.transform));
            projector.marbleSnap = PuzzleTests.Part("Snap", projector.transform).transform;
            projector.marbleSnap.position = new Vector3(0, 0.2f, 0);
            projector.cameraPos = PuzzleTests.Part("Camera", projector.transform).transform;
            projector.coneRenderer = PuzzleTests.Part("Cone", projector.transform).AddComponent<MeshRenderer>();
            projector.puzzleRenderer = screen;
            projector.puzzle = puzzle;
            Pad("Projector Mesh").AddComponent<ProjectorMesh>().projector = projector;
            switcher = new GameObject("Switcher").AddComponent<PuzzleProjectorSwitcher>();
            switcher.easy = PuzzleTests.Part("Easy").transform;
            switcher.easy.position = new Vector3(10, 0, 0);
            switcher.hard = PuzzleTests.Part("Hard").transform;
            switcher.hard.position = new Vector3(3, 0, 0);
        });
        EngineHost.Frames(30);
        // Within 30 frames the switcher has moved the easy marker onto the hard one at (3, 0, 0).
        // The last assert shows it stays there after hard is moved.
        Assert.Equal(new Vector3(3, 0, 0), switcher.easy.position);
        switcher.Activate();
        switcher.hard.position = new Vector3(1, 0, 0);
        Assert.Equal(1, entered);
        Assert.True(puzzle.GetControllable());
        Assert.True(puzzle.GetComponent<Renderer>().enabled);
        Mesh mesh = puzzle.GetComponent<MeshFilter>().mesh;
        Vector3[] before = mesh.vertices;
        Assert.True(before.Length > 400);
        // Each quad of 4 vertices is drawn as 2 triangles of 3 indices, so the triangle list holds
        // vertices / 4 x 6 entries.
        Assert.Equal(before.Length / 4 * 6, mesh.triangles.Length);
        // Everything lies in the unit disk, whose rim is drawn 0.01 thick
        Assert.All(before, v => Assert.True(new Vector2(v.x, v.y).magnitude <= 1.0101f));

        // Turning wheel 1 with the arrow keys registers a rotation, but, as the next assert shows,
        // it leaves the tile on wheel 0 in slot 1.
        Press(20, "up", "left");
        Assert.NotEqual(0f, puzzle.GetSlotsRotated(1));
        EngineHost.Frames(30);
        Assert.Equal(1f, puzzle.GetTiles()[0].ws.slot);
        Press(3, "w");
        Press(3, "w", "a");
        // The two presses leave wheel 0 turned by 1.125 slots. After release the tile ends one
        // slot on, from 1 to 2, and the puzzle reports solved about ten frames later.
        Assert.Equal(1.125f, puzzle.GetSlotsRotated(0));
        Assert.Equal(0, solved);
        EngineHost.Frame();
        Assert.False(puzzle.IsSolved());
        EngineHost.Frames(10);
        Assert.Equal(1, solved);
        Assert.Equal(2f, puzzle.GetTiles()[0].ws.slot);
        Assert.Equal(puzzle.solve, puzzle.GetComponent<AudioSource>().oneShots[^1].clip);
        Assert.Equal("True", puzzle.Save());
        Assert.NotEqual(before, mesh.vertices);
        Assert.All(mesh.vertices, v => Assert.True(new Vector2(v.x, v.y).magnitude <= 1.0101f));

        // Space leaves the puzzle: control returns to the marble and the projection turns off
        // without the solve callback firing again.
        Press(2, "space");
        Assert.False(puzzle.GetControllable());
        Assert.True(marble.enabled);
        EngineHost.Frames(60);
        Assert.False(puzzle.GetComponent<Renderer>().enabled);
        Assert.Equal(1, solved);
        Assert.Equal(new Vector3(3, 0, 0), switcher.easy.position);
    }

    [Fact]
    public void TheMountainDoorOpensOnlyAlongTheRightPathAndResetStartsOver()
    {
        Material lit = LevelScene.Blank("Lit");
        MountainDoorPuzzle puzzle = null;
        FirstTimeMountainButton button = null;
        EngineHost.Build(() =>
        {
            GameObject door = PuzzleTests.Part("Door", PuzzleTests.Part("Mountain").transform);
            puzzle = door.AddComponent<MountainDoorPuzzle>();
            puzzle.unlitMaterial = LevelScene.Blank("Unlit");
            puzzle.litMaterial = lit;
            puzzle.edgePrefab = EngineHost.Prefab("Edge", g => g.AddComponent<MeshRenderer>());
            puzzle.vertexPrefab = EngineHost.Prefab("Vertex", g => g.AddComponent<MeshRenderer>());
            // A plus sign of five squares, starting at the lower left corner of the middle one
            puzzle.squares = new[] { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(1, 1), new Vector2Int(1, 2), new Vector2Int(2, 1) };
            // From the lower-left corner of the middle square every diagonal except down-left
            // stays on the plus.
            puzzle.startPosition = new Vector2Int(1, 1);
            puzzle.click = PuzzleTests.Sound(PuzzleTests.Part("Click"));
            puzzle.ding = PuzzleTests.Sound(PuzzleTests.Part("Ding"));
            puzzle.slide = PuzzleTests.Sound(PuzzleTests.Part("Slide"));

            button = Pad("Button").AddComponent<FirstTimeMountainButton>();
            button.gameObject.AddComponent<MeshRenderer>();
            button.onMaterial = lit;
            button.callback.AddListener(puzzle.StartPuzzle);
        });
        EngineHost.Frames(5);
        Assert.Same(lit, button.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(1, Lit(puzzle, lit));
        Assert.True(puzzle.canUR && puzzle.canUL && puzzle.canDR && !puzzle.canDL);

        // Down-right then up-left leaves no legal move with 9 parts lit, a dead end that is not
        // solved.
        puzzle.DoDR();
        EngineHost.Frames(90);
        puzzle.DoUL();
        EngineHost.Frames(90);
        Assert.False(puzzle.canUR || puzzle.canUL || puzzle.canDR || puzzle.canDL);
        Assert.Equal(9, Lit(puzzle, lit));
        Assert.Equal("False", puzzle.Save());

        puzzle.ResetPuzzle();
        // Resetting the unsolved door clears every part, the start included.
        Assert.Equal(0, Lit(puzzle, lit));
        puzzle.StartPuzzle();
        foreach (System.Action move in new System.Action[] { puzzle.DoUR, puzzle.DoUL, puzzle.DoUR, puzzle.DoDR, puzzle.DoDL })
        {
            // The door stays up until the last move completes.
            Assert.Equal(0f, puzzle.transform.localPosition.y);
            move();
            EngineHost.Frames(90);
        }
        Assert.Equal(28, Lit(puzzle, lit));
        Assert.True(puzzle.ding.isPlaying);
        EngineHost.Frames(240);
        Assert.Equal(-11.9f, puzzle.transform.localPosition.y);
        // Once the door is solved, a reset keeps all 28 parts lit and the solved state.
        puzzle.ResetPuzzle();
        Assert.Equal("True", puzzle.Save());
        Assert.Equal(28, Lit(puzzle, lit));
    }

    [Fact]
    public void TheMarblePushesABlockAndTheChainInFrontOfIt()
    {
        PushBlockSystem system = null;
        EngineHost.Build(() =>
        {
            system = new GameObject("Push Blocks").AddComponent<PushBlockSystem>();
            system.tileLines = new[] { new Vector4(0, 0, 0, 4) };
            system.pushBlocks = new PushBlock[2];
            for (int i = 0; i < 2; i++)
            {
                PushBlock block = PuzzleTests.Part("Block " + i, system.transform).AddComponent<PushBlock>();
                // Blocks 2 units wide sit one after another along z, at 2 and 4.
                block.transform.localPosition = new Vector3(0, 1, 2 + 2 * i);
                block.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
                PuzzleTests.Sound(block.gameObject);
                block.system = system;
                system.pushBlocks[i] = block;
            }
        });
        PushBlock first = system.pushBlocks[0];
        // Presses w one frame at a time, up to 120 times, until the marble has reached the first
        // block and set it moving.
        for (int i = 0; i < 120 && !first.IsMoving(); i++)
        {
            Press(1, "w");
        }
        // The block in front moves with the pushed one, so each advances one 2-unit step.
        Assert.True(system.pushBlocks[1].IsMoving());
        EngineHost.Frames(30);
        Assert.Equal(new Vector3(0, 1, 4), first.transform.position);
        Assert.Equal(new Vector3(0, 1, 6), system.pushBlocks[1].transform.position);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);

        Assert.True(system.NotifyHit(first, Vector3.forward));
        EngineHost.Frames(30);
        // After the second push the front block is at z 8 and a further push is refused.
        Assert.False(system.NotifyHit(first, Vector3.forward));
        Assert.Equal(new Vector3(0, 1, 8), system.pushBlocks[1].transform.position);
        Assert.Equal("0 1 6 False", first.Save());
    }

    /// <summary>
    /// Counts the door's direct children whose shared material is the lit one; every child is
    /// expected to carry a Renderer.
    /// </summary>
    static int Lit(MountainDoorPuzzle puzzle, Material lit)
    {
        int count = 0;
        foreach (Transform part in puzzle.transform)
        {
            count += part.GetComponent<Renderer>().sharedMaterial == lit ? 1 : 0;
        }
        return count;
    }
}
