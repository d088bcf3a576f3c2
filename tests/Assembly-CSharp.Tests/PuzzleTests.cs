/*
 * Covers self-contained puzzle components and the maths behind them: the barrel slider,
 * Mastermind, a four-dimensional rotator and the octahedron. It also covers a quantum circuit
 * cover, the cavern lock, steps in the Poincaré disk, chained push-block systems and crystal
 * mines. Shared helpers make silent audio sources, bare child objects, numbered renderers and
 * circuit prefabs. Most tests build a scene, act through the component's public methods or a
 * falling ball, step EngineHost frames and read back positions, materials, sounds and Save
 * strings. The sound and part helpers are internal so the level tests reuse them.
 */
using System.Collections.Generic;
using System.Reflection;
using Complex = System.Numerics.Complex;
using UnityEngine;
using Xunit;

public class PuzzleTests : EngineTest
{
    internal static AudioSource Sound(GameObject owner)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        // With play on awake off, any isPlaying check below means the component started that sound
        // itself.
        source.playOnAwake = false;
        source.clip = LevelScene.Clip(owner.name, 10);
        return source;
    }

    internal static GameObject Part(string name, Transform parent = null)
    {
        GameObject part = new GameObject(name);
        // Passing false for worldPositionStays keeps the new part at its parent's origin; with a
        // null parent it becomes a scene root.
        part.transform.SetParent(parent, false);
        return part;
    }

    /// <summary>A slider puzzle loading that layout, built in a scene.</summary>
    static SliderPuzzle Slider(string layout)
    {
        // The barrel gets its own source, a Model child at index 0 and a Stop child with a source
        // at index 1; the first test reads the Stop sound by that index.
        GameObject barrel = EngineHost.Prefab("Barrel", p =>
        {
            Sound(p);
            Part("Model", p.transform);
            Sound(Part("Stop", p.transform));
        });
        SliderPuzzle puzzle = null;
        EngineHost.Build(() =>
        {
            puzzle = new GameObject("Slider").AddComponent<SliderPuzzle>();
            Sound(puzzle.gameObject);
            puzzle.barrelPrefab = barrel;
            puzzle.cubePrefab = EngineHost.Prefab("Cube");
            puzzle.floorPrefab = EngineHost.Prefab("Floor");
            puzzle.padPrefab = EngineHost.Prefab("Pad");
            puzzle.turnPrefab = EngineHost.Prefab("Turn");
            puzzle.puzzleToLoad = new TextAsset(layout);
        });
        return puzzle;
    }

    [Fact]
    public void TheSliderPuzzleWinsOnceEveryBarrelRestsOnAnX()
    {
        int wins = 0;
        // The positions below put cells 2 units apart and centred on the grid, so column 1 is x
        // -3, column 4 is x 3, row 1 is z 2 and row 3 is z -2. This layout breaks lines with \r\n
        // and the next one with plain \n.
        SliderPuzzle puzzle = Slider("######\r\n#O  X#\r\n#O  ##\r\n#  X #\r\n######");
        puzzle.winEvent.AddListener(() => wins++);
        EngineHost.Frame();
        List<Transform> barrels = new List<Transform>();
        // Barrels are picked out by name among the puzzle's children, in child order.
        foreach (Transform child in puzzle.transform)
        {
            if (child.name.StartsWith("Barrel"))
            {
                barrels.Add(child);
            }
        }
        Assert.Equal(new Vector3(-3, 0, 2), barrels[0].position);

        // Both barrels already touch the left wall, so a left press moves nothing.
        puzzle.PressLeftButton();
        EngineHost.Frames(30);
        Assert.Equal(new Vector3(-3, 0, 2), barrels[0].position);
        Assert.Equal(new Vector3(-3, 0, 0), barrels[1].position);

        // Right slides the top barrel to column 4, onto its X, and the second barrel to column 3,
        // where the wall at column 4 stops it and its Stop sound plays.
        puzzle.PressRightButton();
        EngineHost.Frames(120);
        Assert.Equal(new Vector3(3, 0, 2), barrels[0].position);
        Assert.Equal(new Vector3(1, 0, 0), barrels[1].position);
        Assert.True(barrels[1].GetChild(1).GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, wins);

        // Down moves only the second barrel, into the X on row 3, so every barrel rests on an X
        // and the win fires once.
        puzzle.PressDownButton();
        EngineHost.Frames(120);
        Assert.Equal(new Vector3(3, 0, 2), barrels[0].position);
        Assert.Equal(new Vector3(1, 0, -2), barrels[1].position);
        Assert.Equal(1, wins);
        Assert.True(puzzle.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("True", puzzle.Save());
    }

    [Fact]
    public void ABarrelStoppedWhereTwoMeetHoldsItsCellAgainstTheBarrelBehindIt()
    {
        // Left: a barrel turned right meets one coming down; right: two turned barrels meet head on
        SliderPuzzle puzzle = Slider("##############\n#  O  ##     #\n#O    ##   O #\n#O    ## O O #\n#L    ## L J #\n##############");
        EngineHost.Frame();
        puzzle.PressDownButton();
        // Six barrels must end in six distinct cells.
        EngineHost.Frames(240);
        HashSet<Vector3> places = new HashSet<Vector3>();
        foreach (Transform child in puzzle.transform)
        {
            if (child.name.StartsWith("Barrel"))
            {
                Assert.True(places.Add(child.position), "two barrels share " + child.position);
            }
        }
        Assert.Equal(6, places.Count);
    }

    static Renderer[] Renderers(string name, int count, Transform parent = null)
    {
        Renderer[] renderers = new Renderer[count];
        for (int i = 0; i < count; i++)
        {
            renderers[i] = Part(name + " " + i, parent).AddComponent<MeshRenderer>();
            renderers[i].sharedMaterial = LevelScene.Blank(name);
        }
        return renderers;
    }

    [Fact]
    public void MastermindMarksRightAndWrongPlacesAndCallsBackOnTheCode()
    {
        int calls = 0;
        Mastermind game = new GameObject("Mastermind").AddComponent<Mastermind>();
        game.guess = Renderers("Guess", 12);
        game.response = Renderers("Response", 12);
        game.mat = new Material[5];
        for (int i = 0; i < 5; i++)
        {
            game.mat[i] = LevelScene.Blank("Symbol " + i);
        }
        game.callback.AddListener(() => calls++);
        EngineHost.Frame();
        // The secret code is read from the private field combo by reflection, so renaming that
        // field breaks this test.
        int[] code = (int[])typeof(Mastermind).GetField("combo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        // The expected marks need the code to be three different symbols from 1 to 4, whose total
        // is 10, so this is the one left out; for a code of 2, 4, 1 it is 3.
        int missing = 10 - code[0] - code[1] - code[2];

        int[][] guesses = { new[] { code[1], code[2], code[0] }, new[] { code[0], code[2], code[1] }, new[] { code[0], code[1], missing }, code };
        // Each guess gets three marks: mat[2] for a symbol in its place, mat[1] for one placed
        // elsewhere and mat[0] for one not in the code. The four guesses are a rotation, a swap,
        // one symbol replaced, and the code itself.
        int[] marks = { 1, 1, 1, 2, 1, 1, 2, 2, 0, 2, 2, 2 };
        for (int g = 0; g < 4; g++)
        {
            game.GiveSymbol(guesses[g][0]);
            game.GiveSymbol(guesses[g][0]);
            // The marks checked later only hold if symbol 5 removes the repeated entry, leaving
            // guesses[g][0] first in the row.
            game.GiveSymbol(5);
            game.GiveSymbol(guesses[g][1]);
            // No mark shows before the third symbol completes the guess.
            Assert.Same(game.mat[0], game.response[3 * g].sharedMaterial);
            game.GiveSymbol(guesses[g][2]);
            Assert.Same(game.mat[guesses[g][0]], game.guess[3 * g].sharedMaterial);
            Assert.Equal(g == 3 ? 1 : 0, calls);
        }
        for (int i = 0; i < 12; i++)
        {
            Assert.Same(game.mat[marks[i]], game.response[i].sharedMaterial);
        }

        // After the win, another symbol leaves the first guess slot and the last mark both blank.
        game.GiveSymbol(1);
        Assert.Same(game.mat[0], game.guess[0].sharedMaterial);
        Assert.Same(game.mat[0], game.response[11].sharedMaterial);
    }

    [Fact]
    public void FourDimensionalTurnsBackToTheIdentityCallBack()
    {
        int calls = 0;
        ThreeSphereRotator rotator = new GameObject("Three Sphere").AddComponent<ThreeSphereRotator>();
        Renderer shape = rotator.gameObject.AddComponent<MeshRenderer>();
        shape.sharedMaterial = LevelScene.Blank("Shape");
        Sound(rotator.gameObject);
        rotator.wonSource = Sound(Part("Won"));
        rotator.pins = new[] { Part("Pin").transform };
        rotator.callback.AddListener(() => calls++);
        EngineHost.Frame();

        rotator.RotateXY();
        EngineHost.Frames(30);
        // This call comes while the XY turn is still running. The halfway matrix leaves z
        // untouched, and the final identity only holds if this turn is dropped.
        rotator.RotateZW();
        Matrix4x4 halfway = shape.material.GetMatrix("_Rotation");
        // About 45 degrees into a 90-degree turn, the sine is near 0.707 and the x-y block is
        // still a pure rotation.
        Assert.InRange(halfway[1, 0], 0.65f, 0.75f);
        Assert.Equal(1f, halfway[0, 0] * halfway[0, 0] + halfway[1, 0] * halfway[1, 0], 4);
        Assert.Equal(1f, halfway[2, 2]);
        EngineHost.Frames(40);
        // The finished XY turn maps the x axis onto y.
        Assert.Equal(new Vector4(0, 1, 0, 0), rotator.matrix.GetColumn(0));

        // ZW and WZ cancel and YX undoes the first XY, so the callback must fire only when the
        // last turn brings back the identity.
        foreach (System.Action turn in new System.Action[] { rotator.RotateZW, rotator.RotateWZ, rotator.RotateYX })
        {
            Assert.Equal(0, calls);
            turn();
            EngineHost.Frames(65);
        }
        Assert.Equal(1, calls);
        Assert.True(rotator.matrix == Matrix4x4.identity);
        Assert.True(rotator.wonSource.isPlaying);
        EngineHost.Frames(70);
        Assert.InRange(rotator.pins[0].position.y, 1.74f, 1.8f);
        Assert.Equal("True", rotator.Save());
    }

    [Fact]
    public void TheOctahedronInItsSolvedPoseLowersTheDoor()
    {
        RotatingOctahedronPuzzle puzzle = new GameObject("Octahedron").AddComponent<RotatingOctahedronPuzzle>();
        Sound(puzzle.gameObject);
        puzzle.bottomDoor = new GameObject("Bottom Door").AddComponent<BottomDoor>();
        Sound(puzzle.bottomDoor.gameObject);
        puzzle.bottomDoor.targetY = -3;
        EngineHost.Frame();

        // RotateSelf returns true when it starts a turn. The call 30 frames later comes while
        // still turning, so it is refused and changes nothing, leaving 90 degrees about y.
        Assert.True(puzzle.RotateSelf(Quaternion.AngleAxis(90, Vector3.up)));
        EngineHost.Frames(30);
        Assert.False(puzzle.RotateSelf(Quaternion.AngleAxis(-90, Vector3.right)));
        EngineHost.Frames(40);
        Assert.Equal(90f, puzzle.transform.localEulerAngles.y, 2);
        // Turning back to the start pose does not reach the solved pose, so the door stays up.
        Assert.True(puzzle.RotateSelf(Quaternion.AngleAxis(-90, Vector3.up)));
        EngineHost.Frames(70);
        Assert.Equal(0f, puzzle.bottomDoor.transform.localPosition.y);
        Assert.Equal("False", puzzle.Save());

        // A -90-degree turn about x from the start pose solves it, and the door sounds and lowers
        // to its targetY of -3.
        Assert.True(puzzle.RotateSelf(Quaternion.AngleAxis(-90, Vector3.right)));
        EngineHost.Frames(60);
        Assert.True(puzzle.bottomDoor.GetComponent<AudioSource>().isPlaying);
        EngineHost.Frames(60);
        Assert.Equal(-3f, puzzle.bottomDoor.transform.localPosition.y);
        Assert.Equal("True", puzzle.Save());
        Assert.Equal("True", puzzle.bottomDoor.Save());
    }

    static GameObject Circuit(string name)
    {
        return EngineHost.Prefab(name, p =>
        {
            p.AddComponent<QuantumCircuit>();
            // Part creates light w before Renderers runs, so GetChild(w) is that light and each
            // glow renderer becomes its child.
            for (int w = 0; w < 2; w++)
            {
                Part("Light " + w, p.transform).AddComponent<QuantumLightUp>().renderers = Renderers("Glow", 1, p.transform.GetChild(w));
            }
        });
    }

    // The glow of the light-up of each wire: black for |0>, grey for |1>, dim for a mixed state, coloured on the equator
    static void AssertGlows(Transform circuit, params float[] values)
    {
        // GetComponentsInChildren lists the lights in hierarchy order, so lights[w] belongs to
        // wire w.
        QuantumLightUp[] lights = circuit.GetComponentsInChildren<QuantumLightUp>();
        for (int w = 0; w < values.Length; w++)
        {
            Color glow = lights[w].renderers[0].material.GetColor("_EmissionColor");
            Assert.Equal(new Color(values[w], values[w], values[w], 0.5f), glow);
        }
    }

    [Fact]
    public void TheQuantumCircuitLightsEachWireWithItsBlochVector()
    {
        Texture wire = new Texture2D(1, 1) { name = "wire" };
        Texture x = new Texture2D(1, 1) { name = "X" };
        Texture dot = new Texture2D(1, 1) { name = "control" };
        Transform piston = Part("Piston").transform;
        piston.gameObject.AddComponent<PistonUnswitcher>();
        QuantumCover cover = new GameObject("Cover").AddComponent<QuantumCover>();
        cover.circuitPrefab = Circuit("Circuit");
        cover.wire = wire;
        cover.gateX = x;
        cover.gateH = new Texture2D(1, 1) { name = "H" };
        cover.controlPoint = dot;
        cover.characters = Renderers("Gate", 4, cover.transform);
        for (int i = 0; i < 4; i++)
        {
            cover.characters[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1);
            cover.characters[i].gameObject.AddComponent<QuantumCoverButton>().cover = cover;
            cover.characters[i].transform.position = new Vector3(2 * i, 0, 0);
        }
        cover.openClose = piston.GetComponent<PistonUnswitcher>();
        cover.coverBase = Part("Cover Base").transform;
        cover.quantumChildren = Part("Quantum Children").transform;
        Transform classical = Part("Classical Bit", cover.quantumChildren).transform;
        Part("Preview", cover.quantumChildren);
        // Each option holds gate lines in the same gate-then-wires form the Bloch helper splits.
        cover.stepOptions = new[] { "\nX 0\nH 0", "\nH 0\n+- 10" };
        cover.wires = 2;
        EngineHost.Frame();
        Assert.All(cover.characters, c => Assert.Same(wire, c.material.GetTexture("_MainTex")));

        GameObject ball = Part("Ball");
        // The ball drops onto the first character button, which sits at the origin.
        ball.transform.position = new Vector3(0, 0.4f, 0);
        ball.AddComponent<SphereCollider>().radius = 0.2f;
        ball.AddComponent<Rigidbody>();
        EngineHost.Frames(20);
        Assert.Same(x, cover.characters[0].material.GetTexture("_MainTex"));
        Assert.Same(wire, cover.characters[1].material.GetTexture("_MainTex"));

        // Pulling the piston to z -1 opens the cover, turning its base 180 degrees about x. It
        // also builds a circuit from the X 0 step that the ball chose.
        piston.localPosition = new Vector3(0, 0, -1);
        EngineHost.Frames(30);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-180, 0, 0), cover.coverBase.localRotation) < 0.1f);
        Transform circuit = cover.GetComponentInChildren<QuantumCircuit>().transform;
        Assert.Equal("00", circuit.GetComponent<QuantumCircuit>().inputs);
        Assert.Equal("X 0\n", circuit.GetComponent<QuantumCircuit>().circuit);
        Assert.Same(circuit, classical.parent);
        // X has set wire 0 to |1>, which glows grey at 0.5, while wire 1 stays black.
        AssertGlows(circuit, 0.5f, 0);
        cover.ButtonClick(cover.characters[0]);
        Assert.Equal("10", cover.Save());

        piston.localPosition = Vector3.zero;
        EngineHost.Frames(30);
        cover.ButtonClick(cover.characters[0]);
        cover.ButtonClick(cover.characters[2]);
        piston.localPosition = new Vector3(0, 0, -1);
        EngineHost.Frames(30);
        circuit = cover.GetComponentInChildren<QuantumCircuit>().transform;
        // The classical bit is moved under each newly built circuit.
        Assert.Same(circuit, classical.parent);
        AssertGlows(circuit, 0, 0);

        piston.localPosition = Vector3.zero;
        EngineHost.Frames(30);
        cover.ButtonClick(cover.characters[3]);
        Assert.Same(dot, cover.characters[2].material.GetTexture("_MainTex"));
        Assert.Same(x, cover.characters[3].material.GetTexture("_MainTex"));
        piston.localPosition = new Vector3(0, 0, -1);
        EngineHost.Frames(30);
        // With the control dot and the X placed, both wires come out mixed and glow 0.25, and only
        // one circuit is left in the scene.
        AssertGlows(cover.GetComponentInChildren<QuantumCircuit>().transform, 0.25f, 0.25f);
        Assert.Equal("22", cover.Save());
        Assert.Single(Object.FindObjectsOfType<QuantumCircuit>());
    }

    [Fact]
    public void TheCavernCodeOneZeroTwoThreeOpensTheLocks()
    {
        CavernBigDoorControl control = new GameObject("Cavern Door").AddComponent<CavernBigDoorControl>();
        Sound(control.gameObject);
        control.cylinders = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            control.cylinders[i] = Part("Cylinder " + i).transform;
            // Every cylinder starts at -90 degrees about x, and the checks below count 60-degree
            // steps from there.
            control.cylinders[i].localRotation = Quaternion.Euler(-90, 0, 0);
        }
        BouncingTranslation bolt = Part("Lock").AddComponent<BouncingTranslation>();
        bolt.offset = new Vector3(0, -2, 0);
        control.locks = new[] { bolt };
        EngineHost.Frame();

        control.IncreaseOne();
        control.DecreaseOne();
        control.IncreaseThree();
        control.DecreaseFour();
        EngineHost.Frames(61);
        control.IncreaseThree();
        control.DecreaseFour();
        EngineHost.Frames(61);
        // Cylinder 0 ends one step on at -150, and cylinder 3 four steps on at -330, which
        // Quaternion.Angle treats as the same pose as 30.
        Assert.True(Quaternion.Angle(Quaternion.Euler(-150, 0, 0), control.cylinders[0].localRotation) < 0.1f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90 - 60 * 4, 0, 0), control.cylinders[3].localRotation) < 0.1f);
        EngineHost.Frames(60);
        Assert.Equal(Vector3.zero, bolt.transform.localPosition);

        // With the code in place the bolt rests at zero. One more step on cylinder 3 sends it back
        // toward its -2 offset, passing between -2 and -0.5 on the way.
        control.DecreaseFour();
        EngineHost.Frames(30);
        Assert.InRange(bolt.transform.localPosition.y, -2f, -0.5f);
        EngineHost.Frames(40);
        Assert.Equal(new Vector3(0, -2, 0), bolt.transform.localPosition);
    }

    [Fact]
    public void HyperbolicStepsRetraceTheirLineAndCloseTheSquaresOfTheWheelTiling()
    {
        PoincareMath.PosDir start = PoincareMath.PoincareStep(new PoincareMath.PosDir(), new PoincareMath.AngDist(0.3f, 1.2f));
        PoincareMath.PosDir there = PoincareMath.PoincareStep(start, new PoincareMath.AngDist(0.5f, 2f));
        PoincareMath.PosDir back = PoincareMath.PoincareStep(there, new PoincareMath.AngDist(Mathf.PI, 2f));
        // A step of 2, a half turn and another step of 2 return to the start within 1e-4.
        Assert.True((back.pos - start.pos).magnitude < 1e-4f);
        // The hyperbolic distance of the step is the one walked
        Complex u = new Complex(start.pos.x, start.pos.y);
        Complex v = new Complex(there.pos.x, there.pos.y);
        // Uses the disk metric 2 atanh(|u - v| / |1 - conj(u) v|).
        Assert.Equal(2, 2 * System.Math.Atanh((u - v).Magnitude / (1 - Complex.Conjugate(u) * v).Magnitude), 3);

        // Five squares meet at each corner: four sides of 2 x 0.62687 with 108 degree turns come back
        List<PoincareMath.AngDist> square = new List<PoincareMath.AngDist>();
        for (int i = 0; i < 4; i++)
        {
            // Each 108-degree turn leaves a 72-degree interior corner, and five such corners make
            // 360.
            square.Add(new PoincareMath.AngDist(3 * Mathf.PI / 5, 2 * 0.62687f));
        }
        Assert.True(PoincareMath.PoincareTurtle(square).pos.magnitude < 1e-4f);
        // Poincaré to Klein maps p to 2p / (1 + |p|²), so 0.5 becomes 1 / 1.25 = 0.8.
        Assert.Equal(new Vector2(0.8f, 0), PoincareMath.PoincareToKlein(new Vector2(0.5f, 0)));
    }

    static Vector3 Bloch(int qubits, int wire, params string[] steps)
    {
        // The state vector has 2^qubits entries and starts with amplitude 1 on index 0, every wire
        // at 0.
        CInt[] start = new CInt[1 << qubits];
        start[0] = (CInt)1;
        CIntMatrix state = new CIntMatrix(start);
        foreach (string step in steps)
        {
            // Each step is a gate name and its wire digits split on the space; multiplying on the
            // left applies the steps in the order listed.
            state = QuantumMath.CompositeGate(qubits, step.Split(' ')[0], step.Split(' ')[1]) * state;
        }
        // The density matrix is traced down to the chosen wire, and that wire's Bloch vector is
        // returned.
        return QuantumMath.Bloch(QuantumMath.Density(state).TraceLeaveOne(wire));
    }

    [Fact]
    public void GatesMoveTheBlochVectorAndControlsActOnlyOnOne()
    {
        // H takes |0> to +x and S after it to +y, Y takes |0> to -z, and Z flips +x to -x.
        Assert.Equal(new Vector3(1, 0, 0), Bloch(1, 0, "H 0"));
        Assert.Equal(new Vector3(0, 1, 0), Bloch(1, 0, "H 0", "S 0"));
        Assert.Equal(new Vector3(0, 0, -1), Bloch(1, 0, "Y 0"));
        Assert.Equal(new Vector3(-1, 0, 0), Bloch(1, 0, "H 0", "Z 0"));
        Assert.Equal(new Vector3(0, 0, 1), Bloch(2, 0, "+- 01"));
        // With wire 1 raised by X, +- 01 flips wire 0 to -z and Z- 01 turns its +x into -x; with
        // wire 1 at 0, wire 0 is left alone.
        Assert.Equal(new Vector3(0, 0, -1), Bloch(2, 0, "X 1", "+- 01"));
        Assert.Equal(new Vector3(-1, 0, 0), Bloch(2, 0, "X 1", "H 0", "Z- 01"));

        new GameObject("Test").AddComponent<QuantumTest>();
        EngineHost.Frame();
        Assert.Equal(new[] { "(0.00, 0.00, 0.00)", "(0.00, 0.00, 0.00)" }, EngineHost.log.GetRange(1, 2));

        // A measured wire is left mixed; a wire can start at 1
        QuantumCircuit circuit = Object.Instantiate(Circuit("Measured")).GetComponent<QuantumCircuit>();
        circuit.inputs = "01";
        circuit.circuit = "H 0\nM 0";
        EngineHost.Frame();
        // Inputs 01 start wire 1 at 1, so it glows 0.5; wire 0, measured after H, is mixed and
        // glows 0.25.
        AssertGlows(circuit.transform, 0.25f, 0.5f);
    }

    static PushBlock Block(PushBlockSystem system, float z)
    {
        PushBlock block = Part("Block", system.transform).AddComponent<PushBlock>();
        block.system = system;
        block.transform.localPosition = new Vector3(0, 0, z);
        Sound(block.gameObject);
        return block;
    }

    [Fact]
    public void PushedBlocksCrossIntoTheNextSystemAndStopAtItsEnds()
    {
        PushBlockSystem south = null, north = null;
        PushBlock a = null, b = null;
        EngineHost.Build(() =>
        {
            south = new GameObject("South").AddComponent<PushBlockSystem>();
            north = new GameObject("North").AddComponent<PushBlockSystem>();
            north.transform.position = new Vector3(0, 0, 40);
            south.nsSystem = north;
            north.nsSystem = south;
            south.tileLines = new[] { new Vector4(0, 0, 0, 9) };
            // Tiles are 2 units apart: b at z 18 is the south line's tile 9, and north, 40 further
            // on, has its tile -9 at world z 22.
            north.tileLines = new[] { new Vector4(0, 0, 0, -9) };
            a = Block(south, 16);
            b = Block(south, 18);
            south.pushBlocks = new[] { a, b };
            north.pushBlocks = new PushBlock[0];
        });
        EngineHost.Frame();

        Assert.True(south.NotifyHit(a, Vector3.forward));
        // A second push while the first is still moving is refused.
        Assert.False(south.NotifyHit(a, Vector3.forward));
        EngineHost.Frames(40);
        Assert.Equal(new Vector3(0, 0, 18), a.transform.position);
        Assert.Equal(new Vector3(0, 0, 22), b.transform.position);
        Assert.Same(north.transform, b.transform.parent);
        // b has been reparented into north and is found at north's tile -9.
        Assert.Same(b, north.BlockAtTile(new Vector2(0, -9)));

        // Off the line nothing moves; along it the push goes on through the block beyond the gap
        Assert.False(north.NotifyHit(b, Vector3.right));
        Assert.True(south.NotifyHit(a, Vector3.forward));
        EngineHost.Frames(40);
        Assert.Equal(new Vector3(0, 0, 22), a.transform.position);
        Assert.Equal(new Vector3(0, 0, 24), b.transform.position);
        // a now sits in north at local z -18, as its Save string shows.
        Assert.Equal("0 0 -18 True", a.Save());

        // Pushing back sends a home to south, at local z 18 again.
        Assert.True(north.NotifyHit(a, Vector3.back));
        EngineHost.Frames(40);
        Assert.Same(south.transform, a.transform.parent);
        Assert.Equal("0 0 18 False", a.Save());
    }

    [Fact]
    public void ATouchedCrystalMineExplodesSpinsThePlatformsAndDropsTheStonesMines()
    {
        GameObject camera = Part("Main Camera");
        // Tagged so that Camera.main finds it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        CaveWaterRipples ripples = Part("Water").AddComponent<CaveWaterRipples>();
        ripples.caveWaters = Renderers("Cave Water", 1);
        GameObject explosion = EngineHost.Prefab("Explosion", p =>
        {
            p.AddComponent<MeshRenderer>().sharedMaterial = LevelScene.Blank("Flash");
            p.AddComponent<CrystalExplosion>();
        });
        CrystalMine[] mines = new CrystalMine[2];
        for (int i = 0; i < 2; i++)
        {
            mines[i] = Part("Mine " + i).AddComponent<CrystalMine>();
            mines[i].transform.position = new Vector3(10 * i, 0, 0);
            mines[i].gameObject.AddComponent<SphereCollider>().isTrigger = true;
            Sound(mines[i].gameObject);
            mines[i].explosion = explosion;
        }
        SpinPlatforms platforms = Part("Platforms").AddComponent<SpinPlatforms>();
        Sound(platforms.gameObject);
        mines[0].spinPlatforms = platforms;
        FallingStoneBlock stone = Part("Stone").AddComponent<FallingStoneBlock>();
        stone.gameObject.AddComponent<BouncingTranslation>().offset = new Vector3(0, -5, 0);
        stone.mines = new[] { mines[1] };
        mines[0].fallingStoneBlocks = new[] { stone };
        // 200 frames let the idle ripples run before anything touches a mine.
        EngineHost.Frames(200);
        Vector4[] water = ripples.caveWaters[0].material.GetVectorArray("_RipplePosition");
        Assert.All(water, r => Assert.InRange(r.z, -1f, 100f));
        Assert.Contains(water, r => r.w < 0.11f);

        GameObject ball = Part("Ball");
        // The ball falls into mine 0's trigger sphere at the origin.
        ball.transform.position = new Vector3(0, 2, 0);
        ball.AddComponent<SphereCollider>().radius = 0.2f;
        ball.AddComponent<Rigidbody>();
        EngineHost.Frames(40);
        Assert.True(mines[0].GetComponent<AudioSource>().isPlaying);
        EngineHost.Frames(60);
        Assert.Equal(Vector3.zero, Object.FindObjectOfType<CrystalExplosion>().transform.position);
        // Mine 0 shrinks to nothing with its explosion at its position, and the platforms and mine
        // 1 are now playing their sounds.
        Assert.Equal(Vector3.zero, mines[0].transform.localScale);
        Assert.True(platforms.GetComponent<AudioSource>().isPlaying);
        Assert.True(mines[1].GetComponent<AudioSource>().isPlaying);
        EngineHost.Frames(80);
        // The stone has dropped by its -5 offset, and an explosion now sits at mine 1's x 10.
        Assert.Equal(new Vector3(0, -5, 0), stone.transform.localPosition);
        Assert.Equal(new Vector3(10, 0, 0), Object.FindObjectOfType<CrystalExplosion>().transform.position);
        EngineHost.Frames(120);
        Assert.Empty(Object.FindObjectsOfType<CrystalExplosion>());
        // All explosions are gone, and the platforms end turned to (-90, 0, 120).
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 120), platforms.transform.localRotation) < 0.1f);
    }
}
