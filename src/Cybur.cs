/*
 * Runs a floating boss built from a 3×3×3 grid of cubies. After BeginBattle, Update raises it,
 * fades it to purple, turns it to face the first Player and drives a state machine. Each cycle
 * scrambles random layer turns for about 4.5 s. It then half-turns the pieces so that objects just
 * placed on the z = 0 face swing to the far side, waits, and turns them back. The cubies array is
 * the shared map from grid slot to piece: every finished turn remaps it, and SnapCubieRotation
 * then squares the rotations. Solving the tile puzzle through SolvedTurnPuzzle costs one of three
 * health points, and at zero the next cycle calls Die, which scatters the pieces, spawns rewards
 * and records the kill.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from Saveable and overrides Save and Load; its save data is only the killed flag.
/// </summary>
public class Cybur : Saveable
{
    /// <summary>
    /// Shares one lerped color with light1 and light2 each battle frame, so all three drift
    /// together toward purple.
    /// </summary>
    public Renderer core;
    public Light light1;
    public Light light2;

    /// <summary>
    /// Stays false until BeginBattle; while false, Update only looks up the player, so the boss
    /// sits still.
    /// </summary>
    private bool isBattling;

    /// <summary>
    /// Ground height taken in Start. Every rise-based effect (hum volume and pitch, the spin-up
    /// yaw, the 5- and 6-unit gates) measures y minus this value.
    /// </summary>
    private float originalY;

    /// <summary>
    /// Slot-indexed pieces. Slot i sits at grid x = (i / 3) % 3, y = i / 9, z = i % 3, so i = 9y +
    /// 3x + z, and slot 13 is the centre piece that never turns. Entries are swapped after every
    /// finished turn, so an index names a place, not a piece. Example: slot 24 is x = 2, y = 2, z =
    /// 0.
    /// </summary>
    public Transform[] cubies;

    /// <summary>
    /// Filled in Start with 24 axis-aligned rotations; SnapCubieRotation lets a piece keep only one
    /// of these after a turn.
    /// </summary>
    private List<Quaternion> allOrientations;

    [HideInInspector]
    public int health = 3;

    // turn animation stuff

    private enum BattleState
    {
        /// <summary>
        /// Half turns about x carry the z = 0 face, where SetupTurnAnimation has just parented its
        /// objects, over to the z = 2 side; this state leads into Waiting.
        /// </summary>
        TurnAnimation,
        /// <summary>
        /// Random quarter turns from possibleTurns at a speed that rises and falls with
        /// timeInState; the state is left at the first turn boundary after 4.5 s.
        /// </summary>
        SpinAround,
        /// <summary>
        /// No cubie motion; waitingTime counts down until it runs out or SolvedTurnPuzzle ends it
        /// early.
        /// </summary>
        Waiting,
        /// <summary>
        /// Reverse half turns from animationTurn2 that bring the objects back; when they finish,
        /// CleanupTurnAnimation runs and SpinAround restarts.
        /// </summary>
        TurnAnimation2
    }
    /// <summary>
    /// One cubie's share of a layer turn: the piece in slot oldIndex rotates turnAngle degrees
    /// about turnAxis and ends in slot newIndex.
    /// </summary>
    private class TurnData
    {
        public int oldIndex;
        public int newIndex;
        /// <summary>
        /// Applied in the parent's space, because it is multiplied in front of the current
        /// localRotation.
        /// </summary>
        public Vector3 turnAxis;
        /// <summary>
        /// Signed degrees. Each +90 list in possibleTurns has a matching -90 list that is its
        /// inverse; only the two animation lists use ±180.
        /// </summary>
        public float turnAngle;
    }
    /// <summary>
    /// Twelve quarter-turn lists. Lists 0–5 turn the y = 0, 1, 2 layers about up, and lists 6–11
    /// turn the x = 0, 1, 2 layers about right; each layer appears once at +90 and then once at
    /// -90. The lists for the middle layers have eight entries because slot 13 never moves. Example
    /// from list 0: slot 0 (x0, z0) goes to slot 2 (x0, z2).
    /// </summary>
    private List<List<TurnData>> possibleTurns;
    /// <summary>
    /// Turns all 26 moving slots half a turn about right: the outer x layers by -180 and the middle
    /// one by +180. Example: slot 6 (x2, y0, z0) maps to slot 26 (x2, y2, z2).
    /// </summary>
    private List<TurnData> animationTurn;
    /// <summary>
    /// Same slot mapping as animationTurn with every angle negated, so playing it after
    /// animationTurn returns each piece to its slot and orientation from before the flip.
    /// </summary>
    private List<TurnData> animationTurn2;
    /// <summary>
    /// Read only once y has risen 5 units above originalY; BeginBattle sets it to SpinAround.
    /// </summary>
    private BattleState battleState;
    /// <summary>
    /// Seconds in the current phase once risen. It is reset to 0 only when SpinAround begins, so
    /// the 4.5 s check and the acceleration curve measure the scramble alone.
    /// </summary>
    private float timeInState;
    /// <summary>
    /// Target height, 6.2 above where BeginBattle found the boss; it is approached exponentially
    /// and never quite reached.
    /// </summary>
    private float yDest;
    /// <summary>
    /// Progress (0 to 1) of the current turn. Because it starts at 1 and turnDatas starts empty,
    /// the first SpinAround frame finishes an empty turn at once and picks the first real turn.
    /// </summary>
    private float turnT = 1f;
    /// <summary>
    /// Entries of the turn in progress. possibleTurns and the animation lists are assigned by
    /// reference, not copied, so changing this list changes those tables.
    /// </summary>
    private List<TurnData> turnDatas;
    /// <summary>
    /// Start rotation of each turnDatas entry, in the same order. It is captured before the turn so
    /// the slerp always runs from a fixed start, and it is rebuilt every time turnDatas changes.
    /// </summary>
    private List<Quaternion> originalRotations;

    public GameObject tilePrefab;
    public GameObject gunPrefab;
    public GameObject blockPrefab;
    public GameObject blockPPrefab;
    public GameObject ionPrefab;
    public GameObject pcPrefab;
    public GameObject explosionPrefab;

    public Cutscene cutscene;

    /// <summary>
    /// Objects parented to cubies by SetupTurnAnimation; CleanupTurnAnimation destroys them
    /// together.
    /// </summary>
    private List<GameObject> toCleanup;

    /// <summary>
    /// Seconds left in Waiting: 20 for the tile puzzle, 5 after guns or blocks.
    /// </summary>
    private float waitingTime;
    /// <summary>
    /// Attack cycles still to run before the next tile puzzle. It starts at 1 and is refilled to 4
    /// - health when a puzzle begins. A puzzle met at full health is followed by one attack, one
    /// met at health 2 by two, and one at health 1 by three.
    /// </summary>
    private int turnsToPuzzle = 1;

    /// <summary>
    /// Set only for the tile puzzle, so the countdown ticks during its last five seconds; it is
    /// cleared at the start of every SetupTurnAnimation.
    /// </summary>
    private bool useTock;

    /// <summary>
    /// Seconds since the last hit; drives the wobble curve in Update.
    /// </summary>
    private float hitT;
    /// <summary>
    /// Facing the boss eases toward. The hit wobble is layered on top of it rather than stored in
    /// it, so the facing survives each hit.
    /// </summary>
    private Quaternion baseRotation;
    /// <summary>
    /// Identity until the first hit, which makes the wobble term a no-op before then.
    /// </summary>
    private Quaternion hitRotation;

    public AudioSource humSource;
    public AudioSource oneShotSource;

    public AudioClip turnClip;
    public AudioClip hitClip;
    public AudioClip dieClip;
    public AudioClip tockClip;

    /// <summary>
    /// Returned by Save; it is set when the final hit lands, before Die runs.
    /// </summary>
    private bool killed;

    public ForestButton cyburButton;

    /// <summary>
    /// Resets health and caches the starting pose, then builds every lookup table; Update's battle
    /// branch and SnapCubieRotation depend on these tables.
    /// </summary>
    private void Start()
    {
        baseRotation = transform.rotation;
        hitRotation = Quaternion.identity;

        health = 3;

        toCleanup = new List<GameObject>();

        // Each group of four maps one local direction onto up (identity for up itself), then adds
        // 0, 90, 180 or -90 degrees of yaw. That gives 6 × 4 = 24 orientations.
        allOrientations = new List<Quaternion>
        {
            Quaternion.identity,
            Quaternion.AngleAxis(90f, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up),
            Quaternion.FromToRotation(Vector3.forward, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.FromToRotation(Vector3.forward, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.FromToRotation(Vector3.forward, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up) * Quaternion.FromToRotation(Vector3.forward, Vector3.up),
            Quaternion.FromToRotation(Vector3.right, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.FromToRotation(Vector3.right, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.FromToRotation(Vector3.right, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up) * Quaternion.FromToRotation(Vector3.right, Vector3.up),
            Quaternion.FromToRotation(Vector3.back, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.FromToRotation(Vector3.back, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.FromToRotation(Vector3.back, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up) * Quaternion.FromToRotation(Vector3.back, Vector3.up),
            Quaternion.FromToRotation(Vector3.left, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.FromToRotation(Vector3.left, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.FromToRotation(Vector3.left, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up) * Quaternion.FromToRotation(Vector3.left, Vector3.up),
            Quaternion.FromToRotation(Vector3.down, Vector3.up),
            Quaternion.AngleAxis(90f, Vector3.up) * Quaternion.FromToRotation(Vector3.down, Vector3.up),
            Quaternion.AngleAxis(180f, Vector3.up) * Quaternion.FromToRotation(Vector3.down, Vector3.up),
            Quaternion.AngleAxis(-90f, Vector3.up) * Quaternion.FromToRotation(Vector3.down, Vector3.up)
        };

        originalY = transform.position.y;

        turnDatas = new List<TurnData>();

        possibleTurns = new List<List<TurnData>>
        {
            new List<TurnData>
            {
                new TurnData{ oldIndex = 0, newIndex = 2, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 2, newIndex = 8, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 8, newIndex = 6, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 6, newIndex = 0, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 1, newIndex = 5, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 5, newIndex = 7, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 7, newIndex = 3, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 3, newIndex = 1, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 4, newIndex = 4, turnAxis = Vector3.up, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 2, newIndex = 0, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 8, newIndex = 2, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 6, newIndex = 8, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 0, newIndex = 6, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 5, newIndex = 1, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 7, newIndex = 5, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 3, newIndex = 7, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 1, newIndex = 3, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 4, newIndex = 4, turnAxis = Vector3.up, turnAngle = -90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 9, newIndex = 11, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 11, newIndex = 17, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 17, newIndex = 15, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 15, newIndex = 9, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 10, newIndex = 14, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 14, newIndex = 16, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 16, newIndex = 12, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 12, newIndex = 10, turnAxis = Vector3.up, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 11, newIndex = 9, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 17, newIndex = 11, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 15, newIndex = 17, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 9, newIndex = 15, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 14, newIndex = 10, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 16, newIndex = 14, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 12, newIndex = 16, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 10, newIndex = 12, turnAxis = Vector3.up, turnAngle = -90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 18, newIndex = 20, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 20, newIndex = 26, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 26, newIndex = 24, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 24, newIndex = 18, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 19, newIndex = 23, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 23, newIndex = 25, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 25, newIndex = 21, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 21, newIndex = 19, turnAxis = Vector3.up, turnAngle = 90f },
                new TurnData{ oldIndex = 22, newIndex = 22, turnAxis = Vector3.up, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 20, newIndex = 18, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 26, newIndex = 20, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 24, newIndex = 26, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 18, newIndex = 24, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 23, newIndex = 19, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 25, newIndex = 23, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 21, newIndex = 25, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 19, newIndex = 21, turnAxis = Vector3.up, turnAngle = -90f },
                new TurnData{ oldIndex = 22, newIndex = 22, turnAxis = Vector3.up, turnAngle = -90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 2, newIndex = 0, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 20, newIndex = 2, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 18, newIndex = 20, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 0, newIndex = 18, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 11, newIndex = 1, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 19, newIndex = 11, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 9, newIndex = 19, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 1, newIndex = 9, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 10, newIndex = 10, turnAxis = Vector3.right, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 0, newIndex = 2, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 2, newIndex = 20, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 20, newIndex = 18, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 18, newIndex = 0, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 1, newIndex = 11, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 11, newIndex = 19, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 19, newIndex = 9, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 9, newIndex = 1, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 10, newIndex = 10, turnAxis = Vector3.right, turnAngle = -90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 5, newIndex = 3, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 23, newIndex = 5, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 21, newIndex = 23, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 3, newIndex = 21, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 14, newIndex = 4, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 22, newIndex = 14, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 12, newIndex = 22, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 4, newIndex = 12, turnAxis = Vector3.right, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 3, newIndex = 5, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 5, newIndex = 23, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 23, newIndex = 21, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 21, newIndex = 3, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 4, newIndex = 14, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 14, newIndex = 22, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 22, newIndex = 12, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 12, newIndex = 4, turnAxis = Vector3.right, turnAngle = -90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 8, newIndex = 6, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 26, newIndex = 8, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 24, newIndex = 26, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 6, newIndex = 24, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 17, newIndex = 7, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 25, newIndex = 17, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 15, newIndex = 25, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 7, newIndex = 15, turnAxis = Vector3.right, turnAngle = 90f },
                new TurnData{ oldIndex = 16, newIndex = 16, turnAxis = Vector3.right, turnAngle = 90f },
            },
            new List<TurnData>
            {
                new TurnData{ oldIndex = 6, newIndex = 8, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 8, newIndex = 26, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 26, newIndex = 24, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 24, newIndex = 6, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 7, newIndex = 17, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 17, newIndex = 25, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 25, newIndex = 15, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 15, newIndex = 7, turnAxis = Vector3.right, turnAngle = -90f },
                new TurnData{ oldIndex = 16, newIndex = 16, turnAxis = Vector3.right, turnAngle = -90f },
            },
        };

        animationTurn = new List<TurnData>
        {
            new TurnData{ oldIndex = 6, newIndex = 26, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 8, newIndex = 24, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 26, newIndex = 6, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 24, newIndex = 8, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 7, newIndex = 25, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 17, newIndex = 15, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 25, newIndex = 7, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 15, newIndex = 17, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 16, newIndex = 16, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 0, newIndex = 20, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 2, newIndex = 18, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 20, newIndex = 0, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 18, newIndex = 2, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 1, newIndex = 19, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 11, newIndex = 9, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 19, newIndex = 1, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 9, newIndex = 11, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 10, newIndex = 10, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 5, newIndex = 21, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 23, newIndex = 3, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 21, newIndex = 5, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 3, newIndex = 23, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 14, newIndex = 12, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 22, newIndex = 4, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 12, newIndex = 14, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 4, newIndex = 22, turnAxis = Vector3.right, turnAngle = 180f },
        };

        animationTurn2 = new List<TurnData>
        {
            new TurnData{ oldIndex = 6, newIndex = 26, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 8, newIndex = 24, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 26, newIndex = 6, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 24, newIndex = 8, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 7, newIndex = 25, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 17, newIndex = 15, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 25, newIndex = 7, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 15, newIndex = 17, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 16, newIndex = 16, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 0, newIndex = 20, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 2, newIndex = 18, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 20, newIndex = 0, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 18, newIndex = 2, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 1, newIndex = 19, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 11, newIndex = 9, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 19, newIndex = 1, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 9, newIndex = 11, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 10, newIndex = 10, turnAxis = Vector3.right, turnAngle = 180f },
            new TurnData{ oldIndex = 5, newIndex = 21, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 23, newIndex = 3, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 21, newIndex = 5, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 3, newIndex = 23, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 14, newIndex = 12, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 22, newIndex = 4, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 12, newIndex = 14, turnAxis = Vector3.right, turnAngle = -180f },
            new TurnData{ oldIndex = 4, newIndex = 22, turnAxis = Vector3.right, turnAngle = -180f },
        };
    }

    /// <summary>
    /// Per-frame driver. Once the battle starts it animates the rise, color, hum, facing and hit
    /// wobble, and after 5 units of rise it also advances the state machine.
    /// </summary>
    private void Update()
    {
        // Looked up every frame. The first tagged object, if any, becomes the look-at target; with
        // none, the boss keeps the spin-up yaw.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");
        GameObject firstPlayer = null;
        if (gos.Length > 0)
        {
            firstPlayer = gos[0];
        }

        if (isBattling)
        {
            float speed = 0.5f;

            float y = transform.position.y;

            // Frame-rate dependent exponential approach: each frame closes dt × 0.5 of the
            // remaining gap, which is about 0.83 % of it at 60 fps.
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(y, yDest, Time.deltaTime * speed), transform.position.z);

            // Eases from the current material color toward (0.6, 0, 1) at the same rate as the
            // rise.
            Color col = Color.Lerp(core.material.color, new Color(0.6f, 0f, 1f), Time.deltaTime * speed);

            core.material.color = col;
            light1.color = col;
            light2.color = col;

            // The hum fades in over the first 3 units of rise, and its pitch climbs from 0.25 on
            // the ground to 1 at 3 units.
            humSource.volume = Mathf.Clamp01((y - originalY) / 3f);
            humSource.pitch = Mathf.Clamp01((y - originalY) / 4f + 0.25f);

            Quaternion bossRot;
            // Below 6 units the boss yaws min(rise × 60, 360) + 180 degrees, one full turn spread
            // over the rise; at 1.5 units, for example, it faces 270 degrees. From 6 units up,
            // with a player present, it looks at that player.
            if (y - originalY >= 6f && firstPlayer != null)
            {
                bossRot = Quaternion.LookRotation(firstPlayer.transform.position - transform.position, Vector3.up);
            }
            else
            {
                bossRot = Quaternion.AngleAxis(Mathf.Min((y - originalY) * 60f, 360f) + 180f, Vector3.up);
            }

            // Slerping at dt × 2 smooths the switch from the spin yaw to the look-at target
            // instead of snapping to it.
            baseRotation = Quaternion.Slerp(baseRotation, bossRot, Time.deltaTime * 2f);

            hitT += Time.deltaTime;

            float hitTime;

            // While alive, 4·e^(-6t)·(e^(3t) - 1) = 4(e^(-3t) - e^(-6t)). It rises from 0 to
            // exactly 1 at t = ln 2 / 3 ≈ 0.23 s, then decays, and after 6 s it is forced to 0.
            if (health > 0)
            {
                hitTime = 4f * Mathf.Exp(-6f * hitT) * (Mathf.Exp(3f * hitT) - 1f);
                if (hitT > 6f)
                {
                    hitTime = 0f;
                }
            }
            else
            {
                // After the final hit the weight grows without bound (4 at t = 2 s), so
                // SlerpUnclamped keeps turning past the 60-degree hit rotation until Die destroys
                // the object.
                hitTime = hitT * hitT;
            }

            // The wobble is applied in world space on top of baseRotation; while hitRotation is
            // identity it has no effect.
            transform.rotation = Quaternion.SlerpUnclamped(Quaternion.identity, hitRotation, hitTime) * baseRotation;

            // The state machine runs only once the boss is 5 units up; below that, timeInState
            // does not advance either.
            if (y - originalY >= 5f)
            {
                if (battleState == BattleState.SpinAround)
                {
                    for (int i = 0; i < turnDatas.Count; i++)
                    {
                        Quaternion oldRotation = originalRotations[i];
                        Quaternion newRotation = Quaternion.AngleAxis(turnDatas[i].turnAngle, turnDatas[i].turnAxis) * oldRotation;
                        // Smoothstep 3t² − 2t³ eases each turn in and out; turnT = 0.25 gives
                        // 0.156 of the angle. turnT can overshoot 1 on the last frame, where the
                        // polynomial falls back below 1, and the snap that follows squares the
                        // result.
                        cubies[turnDatas[i].oldIndex].localRotation = Quaternion.Slerp(oldRotation, newRotation, 3f * (turnT * turnT) - 2f * (turnT * turnT * turnT));
                    }

                    if (turnT >= 1f)
                    {
                        turnT = 0f;
                        oneShotSource.PlayOneShot(turnClip);

                        // record new cube positions in array
                        Transform[] newCubies = (Transform[])cubies.Clone();
                        // Cloning first means every read comes from the old layout while writes go
                        // to the new one, and slots outside the turn keep their piece. Example
                        // from list 0: the piece from slot 0 lands in slot 2.
                        for (int i = 0; i < turnDatas.Count; i++)
                        {
                            newCubies[turnDatas[i].newIndex] = cubies[turnDatas[i].oldIndex];
                        }
                        cubies = newCubies;
                        // Must come after the remap, because the snap checks each piece against
                        // the grid position of its new slot.
                        SnapCubieRotation();

                        // The scramble ends only at a turn boundary, so the last random turn
                        // always completes before the flip starts.
                        if (timeInState >= 4.5f)
                        {
                            battleState = BattleState.TurnAnimation;
                            // timeInState is not reset here; TurnAnimation and Waiting never read
                            // it.
                            turnDatas = animationTurn;
                            originalRotations = new List<Quaternion>();
                            for (int i = 0; i < turnDatas.Count; i++)
                            {
                                originalRotations.Add(cubies[turnDatas[i].oldIndex].localRotation);
                            }
                            // The objects are placed before the half turn starts, so they ride
                            // along with their parent cubies.
                            SetupTurnAnimation();
                        }
                        else
                        {
                            // Uniform pick among the twelve lists; consecutive picks may undo each
                            // other.
                            int i = Mathf.FloorToInt(UnityEngine.Random.value * possibleTurns.Count);
                            turnDatas = possibleTurns[i];
                            originalRotations = new List<Quaternion>();
                            for (int j = 0; j < turnDatas.Count; j++)
                            {
                                originalRotations.Add(cubies[turnDatas[j].oldIndex].localRotation);
                            }
                        }
                    }

                    // Speed curve over s = timeInState: a = 8 − √(1 + (2s − 8)²) − s, then (√(1 +
                    // a²) + a)^1.1, whose base is always positive, and values above 2 become half
                    // plus 1. Traced values: s = 0 gives about 0.93 turns/s, s = 2 about 3.3, s =
                    // 4 about 4.7 and s = 4.5 about 3.5.
                    float acceleration = 8f - Mathf.Sqrt(1f + Mathf.Pow(timeInState * 2f - 8f, 2f)) - timeInState;
                    acceleration = Mathf.Pow(Mathf.Sqrt(1f + acceleration * acceleration) + acceleration, 1.1f);

                    if (acceleration > 2f)
                    {
                        acceleration = acceleration / 2f + 1f;
                    }

                    turnT += Time.deltaTime * acceleration;
                }
                else if (battleState == BattleState.TurnAnimation || battleState == BattleState.TurnAnimation2)
                {
                    for (int i = 0; i < turnDatas.Count; i++)
                    {
                        Quaternion oldRotation = originalRotations[i];
                        Quaternion newRotation = Quaternion.AngleAxis(turnDatas[i].turnAngle, turnDatas[i].turnAxis) * oldRotation;
                        cubies[turnDatas[i].oldIndex].localRotation = Quaternion.Slerp(oldRotation, newRotation, 3f * (turnT * turnT) - 2f * (turnT * turnT * turnT));
                    }

                    if (turnT >= 1f)
                    {
                        turnT = 0f;
                        oneShotSource.PlayOneShot(turnClip);
                        // record new cube positions in array
                        Transform[] newCubies = (Transform[])cubies.Clone();
                        for (int i = 0; i < turnDatas.Count; i++)
                        {
                            newCubies[turnDatas[i].newIndex] = cubies[turnDatas[i].oldIndex];
                        }
                        cubies = newCubies;
                        SnapCubieRotation();

                        // Only the return flip leads back to scrambling. The outgoing flip leads
                        // to Waiting, whose length SetupTurnAnimation has already set.
                        if (battleState == BattleState.TurnAnimation2)
                        {
                            // spin around
                            CleanupTurnAnimation();
                            battleState = BattleState.SpinAround;
                            timeInState = 0f;
                            // timeInState restarts, so the next scramble again lasts about 4.5 s
                            // and follows the same speed curve.
                            int i = Mathf.FloorToInt(UnityEngine.Random.value * possibleTurns.Count);
                            turnDatas = possibleTurns[i];
                        }
                        else
                        {
                            battleState = BattleState.Waiting;
                        }

                        // Rebuilt for whichever list is now current, including the new random turn
                        // picked after the return flip.
                        originalRotations = new List<Quaternion>();
                        for (int i = 0; i < turnDatas.Count; i++)
                        {
                            originalRotations.Add(cubies[turnDatas[i].oldIndex].localRotation);
                        }
                    }

                    // Fixed rate, so each half turn takes 0.5 s.
                    turnT += Time.deltaTime * 2f;
                }
                else if (battleState == BattleState.Waiting)
                {
                    waitingTime -= Time.deltaTime;

                    // Ticks each time the countdown crosses a whole second in its last five
                    // seconds. Going from 4.02 to 3.99, for example, the floors differ (3 vs 4),
                    // so one tock plays.
                    if (useTock && waitingTime < 5f && Mathf.FloorToInt(waitingTime) != Mathf.FloorToInt(waitingTime + Time.deltaTime))
                    {
                        oneShotSource.PlayOneShot(tockClip);
                    }

                    if (waitingTime < 0f)
                    {
                        StopWaiting();
                    }
                }

                timeInState += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Replaces each moved piece's rotation with the nearest of the 24 orientations that also puts
    /// its child box within 3 units of the slot's grid position, which removes the drift left by
    /// the eased slerps.
    /// </summary>
    private void SnapCubieRotation()
    {
        for (int i = 0; i < 27; i++)
        {
            if (i == 13)
            {
                continue;
            }

            // Slot to local grid centre, with slots 5 units apart: i = 24 gives 5 × (1, 1, -1) =
            // (5, 5, -5).
            Vector3 gridPos = 5f * new Vector3(i / 3 % 3 - 1, i / 9 % 3 - 1, i % 3 - 1);

            Quaternion rot = cubies[i].localRotation;

            float minAngle = 180f;
            int bestIndex = -1;
            for (int j = 0; j < allOrientations.Count; j++)
            {
                // The child box's offset says where the piece's visible cube sits. Rotating it by
                // a candidate must land it near the slot, which rejects orientations that are
                // close in angle but would put the box elsewhere.
                Vector3 realLocalPos = cubies[i].GetComponentInChildren<BoxCollider>().transform.localPosition;

                Vector3 realPos = allOrientations[j] * realLocalPos;

                // Because of the strict less-than, a tie keeps the earlier orientation; the loop
                // relies on at least one candidate passing the distance test.
                if (Quaternion.Angle(rot, allOrientations[j]) < minAngle && Vector3.Distance(gridPos, realPos) < 3f)
                {
                    minAngle = Quaternion.Angle(rot, allOrientations[j]);
                    bestIndex = j;
                    // there are two matching local orientations for c13, and we don't need to care because it never rotates anyway
                }
            }
            cubies[i].localRotation = allOrientations[bestIndex];
        }
    }

    /// <summary>
    /// Starts the sequence; until this is called, Update does nothing to the boss.
    /// </summary>
    public void BeginBattle()
    {
        isBattling = true;

        battleState = BattleState.SpinAround;
        timeInState = 0f;

        yDest = transform.position.y + 6.2f;
    }

    /// <summary>
    /// Chooses what the z = 0 face carries this cycle, places it and sets waitingTime; it is called
    /// once, as TurnAnimation begins.
    /// </summary>
    private void SetupTurnAnimation()
    {
        useTock = false;

        string turnAnimationType;

        // Death takes priority over any attack or puzzle.
        if (health <= 0)
        {
            turnAnimationType = "die";
        }
        else if (turnsToPuzzle > 0)
        {
            turnsToPuzzle -= 1;
            // Random.value × 1.5 floors to 0 for values under 2/3, so bullets come about twice as
            // often as lasers.
            int rng = Mathf.FloorToInt(UnityEngine.Random.value * 1.5f);
            if (rng == 0)
            {
                turnAnimationType = "bullet";
            }
            else
            {
                turnAnimationType = "laser";
            }
        }
        else
        {
            turnAnimationType = "buttons";
        }

        if (turnAnimationType == "buttons")
        {
            // Set from the health at the moment this puzzle begins; the hit only arrives later,
            // through SolvedTurnPuzzle.
            turnsToPuzzle = 4 - health;

            ForestPuzzleTile[,] tiles = new ForestPuzzleTile[3, 3];

            // create tiles
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Tile (i, j) sits on slot 3i + 9j, which is x = i, y = j, z = 0; tile (2, 1),
                    // for example, uses slot 15.
                    int cubieI = 3 * i + 9 * j;

                    Transform cubie = cubies[cubieI];

                    // Placed 2 units along -forward from the piece's box and rotated -90 degrees
                    // about x relative to the boss.
                    Vector3 pos = cubie.GetComponentInChildren<BoxCollider>().transform.position - transform.forward * 2f;
                    Quaternion rot = transform.rotation * Quaternion.Euler(-90f, 0f, 0f);

                    GameObject tileObj = Instantiate(tilePrefab, pos, rot, cubie);

                    toCleanup.Add(tileObj);

                    tiles[i, j] = tileObj.GetComponentInChildren<ForestPuzzleTile>();
                    // Every tile shares the FPTManager on this object, and each one starts
                    // switched off with its off material.
                    tiles[i, j].manager = this.GetComponent<FPTManager>();

                    tiles[i, j].switched = false;
                    tiles[i, j].GetComponent<Renderer>().material = tiles[i, j].offMaterial;
                }
            }

            // set adjacency list
            for (int i = 0; i < 3; i++)
            {
                // Each tile gets its orthogonal neighbours in the 3×3 grid: corners get 2, edges 3
                // and the centre 4.
                for (int j = 0; j < 3; j++)
                {
                    if (i > 0)
                    {
                        tiles[i, j].adjacent.Add(tiles[i - 1, j]);
                    }
                    if (i < 2)
                    {
                        tiles[i, j].adjacent.Add(tiles[i + 1, j]);
                    }
                    if (j > 0)
                    {
                        tiles[i, j].adjacent.Add(tiles[i, j - 1]);
                    }
                    if (j < 2)
                    {
                        tiles[i, j].adjacent.Add(tiles[i, j + 1]);
                    }
                }
            }

            // pick random tiles to flip
            if (health == 3)
            {
                // Random.value × 2.999 floors to 0..2 even when the value is 1, which keeps the
                // index in range; at full health a single tile is switched.
                int i = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                int j = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                tiles[i, j].SwitchMeNoCheck();
            }
            else if (health == 2)
            {
                int i1 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                // i2 is drawn from two values and shifted past i1, so the two tiles always fall in
                // different i columns. For example, with i1 = 1, a raw i2 of 1 becomes 2 and a raw
                // 0 stays 0.
                int i2 = Mathf.FloorToInt(UnityEngine.Random.value * 1.999f);
                if (i2 >= i1)
                {
                    i2 += 1;
                }
                int j1 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                int j2 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                tiles[i1, j1].SwitchMeNoCheck();
                tiles[i2, j2].SwitchMeNoCheck();
            }
            else
            {
                // At health 1, one tile is switched in each i column, at a random j.
                int j1 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                int j2 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                int j3 = Mathf.FloorToInt(UnityEngine.Random.value * 2.999f);
                tiles[0, j1].SwitchMeNoCheck();
                tiles[1, j2].SwitchMeNoCheck();
                tiles[2, j3].SwitchMeNoCheck();
            }

            waitingTime = 20f;
            useTock = true;
        }
        else if (turnAnimationType == "bullet")
        {
            // Random.value × 4.999 floors to 0..4, which selects one of the five layouts
            // GetIndices has for the current health.
            int rng = Mathf.FloorToInt(UnityEngine.Random.value * 4.999f);
            int[] indices = GetIndices(rng);
            for (int i = 0; i < indices.Length; i++)
            {
                Transform cubie = cubies[indices[i]];

                // Guns sit 2 units along -forward from each chosen piece and take the boss's
                // rotation.
                Vector3 pos = cubie.GetComponentInChildren<BoxCollider>().transform.position - transform.forward * 2f;
                Quaternion rot = transform.rotation;

                GameObject gun = Instantiate(gunPrefab, pos, rot, cubie);

                toCleanup.Add(gun);
            }

            waitingTime = 5f;
        }
        else if (turnAnimationType == "laser")
        {
            int rng = Mathf.FloorToInt(UnityEngine.Random.value * 4.999f);
            int[] indices = GetIndices(rng);
            for (int i = 0; i < indices.Length; i++)
            {
                Transform cubie = cubies[indices[i]];

                Vector3 pos = cubie.GetComponentInChildren<BoxCollider>().transform.position;
                Quaternion rot = transform.rotation * Quaternion.Euler(-90f, 0f, 0f);

                GameObject block = Instantiate(blockPrefab, pos, rot, cubie);
                // The spawned block gets a back reference to this boss.
                block.GetComponent<CyburSpawnCube>().cybur = this;

                toCleanup.Add(block);

                // The piece's own box renderer and collider are switched off so the block stands
                // in its place; CleanupTurnAnimation turns them back on.
                cubie.GetComponentInChildren<BoxCollider>().GetComponent<Renderer>().enabled = false;
                cubie.GetComponentInChildren<BoxCollider>().enabled = false;
            }

            waitingTime = 5f;
        }
        else if (turnAnimationType == "die")
        {
            // The 0.5 s delay equals the length of the half turn that has just begun.
            Invoke("Die", 0.5f);
        }
    }

    /// <summary>
    /// Undoes what SetupTurnAnimation created. It destroys the placed objects, calls ClearFPTs on
    /// the FPTManager, and re-enables the box renderer and collider of every non-centre piece,
    /// including pieces that were never hidden.
    /// </summary>
    private void CleanupTurnAnimation()
    {
        foreach (GameObject obj in toCleanup)
        {
            Destroy(obj);
        }
        // Cleared so that the next cycle does not try to destroy the same objects again.
        toCleanup.Clear();

        GetComponent<FPTManager>().ClearFPTs();

        for (int i = 0; i < 27; i++)
        {
            if (i == 13)
            {
                continue;
            }
            cubies[i].GetComponentInChildren<BoxCollider>().GetComponent<Renderer>().enabled = true;
            cubies[i].GetComponentInChildren<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Called when the tile puzzle is finished. It is ignored outside Waiting, and it leaves
    /// Waiting itself, so a repeated call cannot take more than one health point.
    /// </summary>
    public void SolvedTurnPuzzle()
    {
        if (battleState != BattleState.Waiting)
        {
            return;
        }

        hitT = 0f;
        // Starts the wobble: a 60-degree tilt about a random axis, shaped over time by the curve
        // in Update.
        hitRotation = Quaternion.AngleAxis(60f, UnityEngine.Random.onUnitSphere);

        health -= 1;
        // At zero the kill is flagged for saving at once. The pieces only burst later: after the
        // return flip, another scramble and the next outgoing flip, which calls Die.
        if (health <= 0)
        {
            cutscene.StartCutscene();
            FindObjectOfType<CyburMusicStuff>().GlobalFadeOut();
            killed = true;
        }

        oneShotSource.PlayOneShot(hitClip);

        // Ends the wait early with the same return flip that StopWaiting uses.
        battleState = BattleState.TurnAnimation2;
        turnDatas = animationTurn2;
        originalRotations = new List<Quaternion>();
        for (int i = 0; i < turnDatas.Count; i++)
        {
            originalRotations.Add(cubies[turnDatas[i].oldIndex].localRotation);
        }
    }

    /// <summary>
    /// Final teardown. It plays the death clip, spawns a physics fragment for each of the 26 outer
    /// pieces, may grant ions, drops the pcPrefab and the explosion, records the kill and destroys
    /// the boss.
    /// </summary>
    private void Die()
    {
        oneShotSource.PlayOneShot(dieClip);

        for (int i = 0; i < 27; i++)
        {
            if (i == 13)
            {
                continue;
            }
            
            Transform cube = cubies[i].GetComponentInChildren<BoxCollider>().transform;
            GameObject cubePiece = Instantiate(blockPPrefab, cube.position, cube.rotation);
            // Each fragment flies outward along its box's offset from the piece's pivot, converted
            // to world space and multiplied by 5.
            cubePiece.GetComponent<Rigidbody>().velocity = transform.TransformVector(cube.localPosition) * 5f;
            cubePiece.GetComponent<ShrinkDestroy>().SetScaleTimer(5f);
        }

        // Runs only when GetBossIons reports 0, and sets the count to 100 before spawning.
        if (BossFlagSaving.GetBossIons() == 0)
        {
            BossFlagSaving.SetBossIons(100);

            for (int i = 0; i < 10; i++)
            {
                // Ten ions, 0.7 apart, from 3.5 below the centre (i = 0) to 2.8 above it (i = 9),
                // each marked notInSaveFile.
                GameObject spawnIon = Instantiate(ionPrefab, transform.position + Vector3.up * (i * 0.7f - 3.5f), transform.rotation);
                spawnIon.GetComponentInChildren<IonCell>().notInSaveFile = true;
            }
        }

        Instantiate(pcPrefab, transform.position + Vector3.up * 3.5f, transform.rotation);

        GameObject exp = Instantiate(explosionPrefab);
        exp.transform.localScale *= 5f;
        exp.transform.position = transform.position;

        // Records the kill under this object's identifier before the object is destroyed.
        DummyEnemySaver.Create(identifier);

        Destroy(gameObject);
    }

    /// <summary>
    /// Timeout path: no damage, just the return flip. The guard stops a late call from restarting a
    /// flip that is already under way.
    /// </summary>
    private void StopWaiting()
    {
        if (battleState != BattleState.Waiting)
        {
            return;
        }

        battleState = BattleState.TurnAnimation2;
        turnDatas = animationTurn2;
        originalRotations = new List<Quaternion>();
        for (int i = 0; i < turnDatas.Count; i++)
        {
            originalRotations.Add(cubies[turnDatas[i].oldIndex].localRotation);
        }
    }

    /// <summary>
    /// Maps health and a 0–4 roll to the slots that get guns or blocks, all multiples of 3 and so
    /// all on the z = 0 face: two slots at health 3, three at 2, four at 1. Health 1 with roll 4
    /// falls through to the final layout.
    /// </summary>
    private int[] GetIndices(int rng)
    {
        if (health == 3 && rng == 0)
        {
            // Slot 0 is (x0, y0) and slot 24 is (x2, y2), opposite corners of that face.
            return new int[] { 0, 24 };
        }
        if (health == 3 && rng == 1)
        {
            return new int[] { 6, 18 };
        }
        if (health == 3 && rng == 2)
        {
            return new int[] { 3, 21 };
        }
        if (health == 3 && rng == 3)
        {
            return new int[] { 9, 15 };
        }
        if (health == 3 && rng == 4)
        {
            return new int[] { 12, 21 };
        }

        if (health == 2 && rng == 0)
        {
            return new int[] { 0, 12, 24 };
        }
        if (health == 2 && rng == 1)
        {
            return new int[] { 6, 12, 18 };
        }
        if (health == 2 && rng == 2)
        {
            return new int[] { 0, 6, 21 };
        }
        if (health == 2 && rng == 3)
        {
            return new int[] { 3, 18, 24 };

        }
        if (health == 2 && rng == 4)
        {
            return new int[] { 3, 15, 21 };
        }

        if (health == 1 && rng == 0)
        {
            return new int[] { 0, 6, 18, 24 };
        }
        if (health == 1 && rng == 1)
        {
            return new int[] { 3, 9, 15, 21 };
        }
        if (health == 1 && rng == 2)
        {
            return new int[] { 0, 6, 9, 15 };
        }
        if (health == 1 && rng == 3)
        {
            return new int[] { 9, 15, 18, 24 };
        }
        return new int[] { 3, 9, 12, 15 };


    }

    /// <summary>
    /// Serialises only the killed flag, as True or False.
    /// </summary>
    public override string Save()
    {
        return killed.ToString();
    }

    /// <summary>
    /// Expects the text Save wrote; bool.Parse throws FormatException for anything that is not True
    /// or False.
    /// </summary>
    public override void Load(string saveData)
    {
        bool.Parse(saveData);
    }
}
