using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SwitchTests : MachineTest
{
    private static Transform Child(Transform parent)
    {
        Transform part = new GameObject("Part").transform;
        part.SetParent(parent, false);
        return part;
    }

    private static Rigidbody Drop(Vector3 position, float mass = 1)
    {
        Rigidbody ball = Body("Ball", position);
        ball.useGravity = true;
        ball.mass = mass;
        return ball;
    }

    private static bool Near(Quaternion rotation, float x, float y, float z)
    {
        return Quaternion.Angle(rotation, Quaternion.Euler(x, y, z)) < 0.5f;
    }

    [Fact]
    public void EachSwitchLeverAndLiftDoesItsOneThingOnceAndKeepsItThroughAReload()
    {
        int[] calls = new int[4];
        ThreeLeversPuzzle levers = null;
        PullableLever lever = null;
        RopeSwitch rope = null;
        WeightButton weight = null;
        Rigidbody column = null, platform = null;
        ExtendingWalk walk = null;
        VinylPoster poster = null;
        SegmentDisplay display = null;
        TCDTrigger doors = null;
        RetractingRamp ramp = null;
        QPControl qp = null;
        QuickRotatingPlatform quick = null;
        Signpost sign = null;
        System.Action<UnityEvent, int> count = (e, i) => e.AddListener(() => calls[i]++);
        System.Action content = () =>
        {
            levers = Part<ThreeLeversPuzzle>("Levers", new Vector3(50, 1, 0));
            levers.identifier = "levers";
            levers.lever1 = Part("1", Vector3.right, levers.transform).transform;
            levers.lever2 = Part("2", Vector3.right, levers.transform).transform;
            levers.lever3 = Part("3", Vector3.right, levers.transform).transform;
            count(levers.callback, 0);

            lever = Body("Lever", new Vector3(10, 3, 0)).gameObject.AddComponent<PullableLever>();
            lever.clickSource = Part("Click", Vector3.zero).GetComponent<AudioSource>();
            Part<BoxCollider>("Stop", new Vector3(12, 3, 0));

            rope = Part<RopeSwitch>("Rope", new Vector3(0, 0.5f, 2));
            rope.gameObject.AddComponent<BoxCollider>();
            rope.identifier = "rope";
            count(rope.callback, 1);

            weight = Part<WeightButton>("Weight Button", new Vector3(15, 0.5f, 0));
            weight.gameObject.AddComponent<BoxCollider>();
            weight.identifier = "weight";
            weight.needle = Child(weight.transform);
            count(weight.callback, 2);

            column = Body("Column", new Vector3(20, 3, 0));
            column.angularDrag = 5;
            column.gameObject.AddComponent<TwistColumnSpring>();

            GoUpPlatButton button = Part<GoUpPlatButton>("Button", new Vector3(25, 0.5f, 0));
            button.gameObject.AddComponent<BoxCollider>();
            button.firstTime = true;
            count(button.callback, 3);
            platform = Body("Lift", new Vector3(30, 1, 0));
            platform.isKinematic = true;
            GoUpPlatform lift = Part<GoUpPlatform>("Lift Control", Vector3.zero);
            lift.platform = platform;
            button.callback.AddListener(lift.Activate);
            ramp = Body("Ramp", Vector3.zero, new GameObject("Ramp Base").transform).gameObject.AddComponent<RetractingRamp>();
            ramp.transform.parent.position = new Vector3(35, 1, 0);
            ramp.GetComponent<Rigidbody>().isKinematic = true;
            ramp.identifier = "ramp";
            button.callback.AddListener(ramp.Activate);
            quick = Part<QuickRotatingPlatform>("Quick", new Vector3(45, 1, 0));
            button.callback.AddListener(quick.Activate);

            walk = Part<ExtendingWalk>("Walk", new Vector3(0, 0, 60));
            walk.identifier = "walk";
            walk.w1 = Child(walk.transform);
            walk.w2 = Child(walk.transform);
            walk.w3 = Child(walk.transform);
            walk.w4 = Child(walk.transform);
            poster = Part<VinylPoster>("Poster", new Vector3(0, 5, 60));
            poster.identifier = "poster";
            poster.bar = Child(poster.transform);
            poster.posterR = Shown("Vinyl", Vector3.zero, poster.transform);
            poster.poster = poster.posterR.transform;
            display = new GameObject("Display").AddComponent<SegmentDisplay>();
            display.onMaterial = LevelScene.Blank("On");
            display.offMaterial = LevelScene.Blank("Off");
            display.segmentT = Shown("T", Vector3.zero);
            display.segmentR = Shown("R", Vector3.zero);
            display.segmentM = Shown("M", Vector3.zero);
            display.segmentB = Shown("B", Vector3.zero);
            display.segmentL = Shown("L", Vector3.zero);

            doors = Part<TCDTrigger>("Doors", Vector3.zero);
            doors.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            doors.identifier = "doors";
            doors.left = Child(doors.transform);
            doors.right = Child(doors.transform);
            qp = Part<QPControl>("QP", new Vector3(40, 1, 0));
            qp.identifier = "qp";
            qp.qpTorus = Part("Torus", Vector3.zero).transform;

            sign = new GameObject("Signpost").AddComponent<Signpost>();
            sign.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            sign.GetComponent<BoxCollider>().isTrigger = true;
            sign.indices = new[] { 11, 25, 0, 0, 0, 0 };
            sign.hints = new GameObject("Hints");
            sign.projections = new Renderer[6];
            sign.lightBars = new Renderer[6];
            for (int i = 0; i < 6; i++)
            {
                sign.projections[i] = Shown("Projection", Vector3.zero);
                sign.lightBars[i] = Shown("Bar", Vector3.zero);
            }
        };
        EngineHost.Build(content);
        lever.GetComponent<Rigidbody>().velocity = Vector3.right;
        column.angularVelocity = new Vector3(0, -2, 0);
        body.velocity = new Vector3(0, 0, 4);
        Drop(new Vector3(15, 2, 0), 80);
        Drop(new Vector3(25, 2, 0));
        walk.Activate();
        poster.Activate();
        display.DecreaseD();
        levers.lever1.localPosition = levers.lever2.localPosition = levers.lever3.localPosition = Vector3.zero;
        EngineHost.Frame();
        qp.AddTarget(90);
        qp.AddTarget(90);

        EngineHost.Frames(89);
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.True(Near(rope.transform.localRotation, -66, 0, 0) && Playing(rope));
        Assert.True(Near(doors.left.localRotation, -90, 45, 0) && Near(doors.right.localRotation, -90, -45, 0));
        Assert.True(lever.clickSource.isPlaying);
        Assert.Equal(11, platform.position.y, 2);
        Assert.Equal(35, ramp.transform.position.x, 2);
        Assert.True(Near(quick.transform.localRotation, -90, 180, 45));
        Assert.Equal(-6, poster.bar.localPosition.y, 3);
        Assert.Equal(new Vector4(-1, -1, 0, 0), poster.posterR.material.GetVector("_MainTex_ST"));
        Assert.Equal(display.offMaterial, display.segmentT.sharedMaterial);
        Assert.Equal(display.onMaterial, display.segmentB.sharedMaterial);
        Assert.True(sign.projections[1].enabled && !sign.hints.activeSelf);
        Assert.Equal(Color.black, sign.projections[2].material.GetColor("_Color"));
        Assert.True(column.rotation.eulerAngles.y is > 0 and < 90);

        body.position = new Vector3(0, 0.2f, -30);
        Drop(new Vector3(25, 2, 0));
        EngineHost.Frames(360);
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.True(Near(weight.needle.localRotation, -60, -90, 90));
        Assert.False(sign.projections[1].enabled);
        Assert.Equal(-96, walk.w4.localPosition.z, 3);
        Assert.True(Near(qp.transform.localRotation, 0, 0, 90) && Near(qp.qpTorus.localRotation, -90, 0, 90));
        Assert.Equal(1, platform.position.y, 2);
        display.IncreaseD();
        Assert.Equal(display.onMaterial, display.segmentT.sharedMaterial);

        Reload(content);
        Assert.True(Near(doors.left.localRotation, -90, 45, 0) && Near(qp.transform.localRotation, 0, 0, 90));
        levers.lever1.localPosition = levers.lever2.localPosition = levers.lever3.localPosition = Vector3.zero;
        EngineHost.Frames(70);
        Assert.Equal(new[] { 1, 1, 1, 1 }, calls);
        Assert.False(Playing(doors) || Playing(rope));
        Assert.True(Near(rope.transform.localRotation, -66, 0, 0) && Near(weight.needle.localRotation, -60, -90, 90));
        Assert.Equal(-96, walk.w4.localPosition.z, 3);
        Assert.Equal(-6, poster.bar.localPosition.y, 3);
        Assert.Equal(35, ramp.transform.position.x, 2);
    }
}
