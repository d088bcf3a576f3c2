/*
 * Builds a row of switch, lever, lift, ramp, walkway, poster, display and signpost parts, starts
 * each one once, and checks their end states. The calls array counts callbacks: 0 for the three
 * levers, 1 for the rope, 2 for the weight button and 3 for the lift button. The parts made in
 * content are rebuilt by Reload. Because the closure assigns the captured variables, those
 * variables point at the rebuilt parts afterwards, with fresh counting listeners. Calls staying at
 * one each after the reload shows that restored parts do not fire again.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SwitchTests : MachineTest
{
    private static void Drop(float x, float mass = 1)
    {
        // Drops a ball from height 2 at the given x. Mass 80 at x 15 presses the weight button,
        // and the default mass 1 at x 25 presses the lift button.
        Rigidbody ball = Body("Ball", new Vector3(x, 2, 0));
        ball.useGravity = true;
        ball.mass = mass;
    }

    [Fact]
    public void EachSwitchLeverAndLiftDoesItsOneThingOnceAndKeepsItThroughAReload()
    {
        int[] calls = new int[4];
        ThreeLeversPuzzle levers = null;
        RopeSwitch rope = null;
        WeightButton weight = null;
        ExtendingWalk walk = null;
        VinylPoster poster = null;
        TCDTrigger doors = null;
        RetractingRamp ramp = null;
        QPControl qp = null;
        // Adds a listener that increments the counter for index i each time the event fires.
        System.Action<UnityEvent, int> count = (e, i) => e.AddListener(() => calls[i]++);
        System.Action content = () =>
        {
            levers = Part<ThreeLeversPuzzle>("Levers", new Vector3(50, 1, 0));
            levers.lever1 = In(levers.transform, 1);
            levers.lever2 = In(levers.transform, 1);
            levers.lever3 = In(levers.transform, 1);
            count(levers.callback, 0);
            rope = Part<RopeSwitch>("Rope", new Vector3(0, 0.5f, 2));
            rope.gameObject.AddComponent<BoxCollider>();
            count(rope.callback, 1);
            weight = Part<WeightButton>("Weight", new Vector3(15, 0.5f, 0));
            weight.gameObject.AddComponent<BoxCollider>();
            weight.needle = In(weight.transform);
            count(weight.callback, 2);
            // The ramp's Rigidbody is a child of "Ramp Base", and moving the base places the ramp
            // at x 35. The test later checks the ramp is still at x 35 after activation and after
            // the reload.
            ramp = Body("Ramp", Vector3.zero, new GameObject("Ramp Base").transform).gameObject.AddComponent<RetractingRamp>();
            ramp.transform.parent.position = new Vector3(35, 1, 0);
            ramp.GetComponent<Rigidbody>().isKinematic = true;
            ramp.identifier = "ramp";
            walk = Part<ExtendingWalk>("Walk", new Vector3(0, 0, 60));
            walk.w1 = In(walk.transform);
            walk.w2 = In(walk.transform);
            walk.w3 = In(walk.transform);
            walk.w4 = In(walk.transform);
            poster = Part<VinylPoster>("Poster", new Vector3(0, 5, 60));
            poster.bar = In(poster.transform);
            poster.posterR = Shown("Vinyl", poster.transform);
            poster.poster = poster.posterR.transform;
            doors = Part<TCDTrigger>("Doors", Vector3.zero);
            doors.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            doors.left = In(doors.transform);
            doors.right = In(doors.transform);
            qp = Part<QPControl>("QP", new Vector3(40, 1, 0));
            qp.qpTorus = In(null);
        };
        EngineHost.Build(content);

        // This lever, the column and the other parts built from here on are made outside content,
        // so Reload does not rebuild them.
        PullableLever lever = Body("Lever", new Vector3(10, 3, 0)).gameObject.AddComponent<PullableLever>();
        lever.clickSource = Sound("Click");
        Part<BoxCollider>("Stop", new Vector3(12, 3, 0));
        Rigidbody column = Body("Column", new Vector3(20, 3, 0));
        column.angularDrag = 5;
        column.gameObject.AddComponent<TwistColumnSpring>();
        GoUpPlatButton button = Part<GoUpPlatButton>("Button", new Vector3(25, 0.5f, 0));
        button.gameObject.AddComponent<BoxCollider>();
        button.firstTime = true;
        count(button.callback, 3);
        Rigidbody platform = Body("Lift", new Vector3(30, 1, 0));
        platform.isKinematic = true;
        GoUpPlatform lift = Part<GoUpPlatform>("Lift Control", Vector3.zero);
        lift.platform = platform;
        QuickRotatingPlatform quick = Part<QuickRotatingPlatform>("Quick", new Vector3(45, 1, 0));
        // One press of the lift button starts the lift, the ramp and the quick platform.
        button.callback.AddListener(lift.Activate);
        button.callback.AddListener(ramp.Activate);
        button.callback.AddListener(quick.Activate);
        SegmentDisplay display = new GameObject("Display").AddComponent<SegmentDisplay>();
        display.onMaterial = LevelScene.Blank("On");
        display.offMaterial = LevelScene.Blank("Off");
        // T, R and M share one renderer, while B and L have their own, so only segmentB is checked
        // after DecreaseD and IncreaseD.
        display.segmentT = display.segmentR = display.segmentM = Shown("T");
        display.segmentB = Shown("B");
        display.segmentL = Shown("L");
        Signpost sign = Part<Signpost>("Signpost", Vector3.zero);
        sign.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        sign.GetComponent<BoxCollider>().isTrigger = true;
        sign.indices = new[] { 11, 25, 0, 0, 0, 0 };
        sign.hints = new GameObject("Hints");
        sign.projections = new Renderer[6];
        sign.lightBars = new Renderer[6];
        for (int i = 0; i < 6; i++)
        {
            sign.projections[i] = Shown("Projection");
            sign.lightBars[i] = Shown("Bar");
        }

        // The lever is pushed right toward the Stop collider at x 12, and its click sound is
        // expected to play.
        lever.GetComponent<Rigidbody>().velocity = Vector3.right;
        column.angularVelocity = new Vector3(0, -2, 0);
        // Sends the marble along +z at speed 4, past the rope at z 2.
        body.velocity = new Vector3(0, 0, 4);
        Drop(15, 80);
        Drop(25);
        walk.Activate();
        poster.Activate();
        display.DecreaseD();
        // Moving all three levers to local zero sets off the levers callback.
        levers.lever1.localPosition = levers.lever2.localPosition = levers.lever3.localPosition = Vector3.zero;
        EngineHost.Frame();
        // The first target is added only after one frame has run, and the second is added straight
        // after it.
        qp.AddTarget(90);
        qp.AddTarget(90);

        EngineHost.Frames(89);
        // After 89 frames each counted callback has fired exactly once.
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.True(Near(rope.transform, -66, 0, 0) && Playing(rope));
        Assert.True(Near(doors.left, -90, 45, 0));
        Assert.True(lever.clickSource.isPlaying);
        Assert.Equal(11, platform.position.y, 2);
        Assert.Equal(35, ramp.transform.position.x, 2);
        Assert.True(Near(quick.transform, -90, 180, 45));
        Assert.Equal(-6, poster.bar.localPosition.y, 3);
        Assert.Equal(new Vector4(-1, -1, 0, 0), poster.posterR.material.GetVector("_MainTex_ST"));
        Assert.Equal(display.onMaterial, display.segmentB.sharedMaterial);
        Assert.True(sign.projections[1].enabled && !sign.hints.activeSelf);
        Assert.True(column.rotation.eulerAngles.y is > 0 and < 90);

        // Moves the marble out of the signpost's trigger and drops a second ball on the lift
        // button. The counts staying at one show the button fires only once, while the lift, which
        // had reached y 11, returns to y 1.
        body.position = new Vector3(0, 0.2f, -30);
        Drop(25);
        EngineHost.Frames(360);
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.True(Near(weight.needle, -60, -90, 90));
        Assert.False(sign.projections[1].enabled);
        Assert.Equal(-96, walk.w4.localPosition.z, 3);
        Assert.True(Near(qp.transform, 0, 0, 90) && Near(qp.qpTorus, -90, 0, 90));
        Assert.Equal(1, platform.position.y, 2);
        // DecreaseD turned segment B on, and one IncreaseD turns it off again.
        display.IncreaseD();
        Assert.Equal(display.offMaterial, display.segmentB.sharedMaterial);

        Reload(content);
        // Right after the reload, before any frame, the doors and the QP part are already at their
        // end poses.
        Assert.True(Near(doors.left, -90, 45, 0) && Near(qp.transform, 0, 0, 90));
        // Moving the levers back to zero on the rebuilt puzzle does not fire its callback again.
        levers.lever1.localPosition = levers.lever2.localPosition = levers.lever3.localPosition = Vector3.zero;
        EngineHost.Frames(70);
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.False(Playing(doors) || Playing(rope));
        Assert.True(Near(rope.transform, -66, 0, 0) && Near(weight.needle, -60, -90, 90));
        Assert.Equal(-96, walk.w4.localPosition.z, 3);
        Assert.Equal(-6, poster.bar.localPosition.y, 3);
        Assert.Equal(35, ramp.transform.position.x, 2);
        // Deactivate brings w4 back from -96 to above -90 within 30 frames.
        walk.Deactivate();
        EngineHost.Frames(30);
        Assert.True(walk.w4.localPosition.z > -90);
    }
}
