/*
 * Builds minecarts on spline tracks from bare objects and checks riding them. A trigger on the
 * cart base starts the cart, tilting picks a following track or clears spikes, and a blast jumps
 * onto a parallel track. A call button brings the cart back, and a boss track throws it off its
 * end. Track and Box are internal so other test classes in the assembly can call them. Cart wires
 * its trigger to one starting and one ending rail end.
 */
using Dreamteck.Splines;
using UnityEngine;
using Xunit;

public class MinecartTests : LevelTest
{
    //Tracks run 1.3 under the floor, so the marble riding 1.5 above them rolls on the floor's top
    internal static SplineComputer Track(params Vector3[] points)
    {
        // Only the points are set. When the cart's GetPercentage reads 1, it sits at the last
        // point, as the end checks show.
        SplineComputer spline = new GameObject("Track").AddComponent<SplineComputer>();
        spline.points = points;
        return spline;
    }

    internal static Minecart Cart(SplineComputer spline)
    {
        GameObject cartObject = new GameObject("Minecart");
        // Kinematic, so physics forces do not move the cart.
        cartObject.AddComponent<Rigidbody>().isKinematic = true;
        cartObject.AddComponent<AudioSource>();
        Minecart cart = cartObject.AddComponent<Minecart>();
        cart.spline = spline;
        // The cart gets two AudioSources, and the second one is used as the one-shot source for
        // the hammer and jump sounds.
        cart.oneShotSource = cartObject.AddComponent<AudioSource>();
        cart.hammerSound = LevelScene.Clip("hammer", 0.5f);
        cart.jumpSound = LevelScene.Clip("jump", 0.5f);
        cart.cartBase = new GameObject("Base").transform;
        cart.cartBase.SetParent(cartObject.transform, false);
        GameObject triggerObject = new GameObject("Cart Trigger");
        triggerObject.transform.SetParent(cart.cartBase, false);
        // The trigger sits 1.5 above the base, the same height at which the Near checks expect a
        // riding marble.
        triggerObject.transform.localPosition = new Vector3(0, 1.5f, 0);
        BoxCollider box = triggerObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 3);
        MinecartTrigger trigger = triggerObject.AddComponent<MinecartTrigger>();
        trigger.minecart = cart;
        // One rail end each way, with the starting one passed true for isBeginning.
        trigger.railStarts = new[] { RailEnd(cart, true) };
        trigger.railEnds = new[] { RailEnd(cart, false) };
        return cart;
    }

    private static RailEnd RailEnd(Minecart cart, bool beginning)
    {
        RailEnd end = new GameObject("Rail End").AddComponent<RailEnd>();
        end.hammer = new GameObject("Hammer").transform;
        end.hammer.SetParent(end.transform, false);
        end.minecart = cart;
        end.isBeginning = beginning;
        return end;
    }

    internal static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        BoxCollider collider = box.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        collider.size = size;
        return box;
    }

    private static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        // Checks distance within 0.01 by default and puts both vectors in the failure message.
        Assert.True((expected - actual).magnitude < within, expected + " != " + actual);
    }

    [Fact]
    public void TheTriggerStartsTheCartThatCarriesTheMarbleTiltingToTheRailEndAndSpikesExplodeIt()
    {
        // The track runs 40 along z from z = 5, and halfway along at z = 25 are spikes marked
        // mustTiltRight.
        Minecart cart = Cart(Track(new Vector3(0, -1.3f, 5), new Vector3(0, -1.3f, 45)));
        Box("Spikes", new Vector3(0, 0.2f, 25), new Vector3(4, 1, 1)).AddComponent<MinecartSpikes>().mustTiltRight = true;
        EngineHost.Frames(130);

        body.position = new Vector3(0, 0.2f, 5);
        EngineHost.Hold("d");
        EngineHost.Frames(60);
        // After 60 frames of d the cart is 15% to 30% along. It carries the marble 1.5 along the
        // base's up, and its base roll equals -60 degrees times the tilt, which is above 0.9 here.
        Assert.InRange(cart.GetPercentage(), 0.15, 0.3);
        Assert.True(cart.HasMarble());
        Near(cart.cartBase.position + cart.cartBase.up * 1.5f, body.position);
        Assert.True(cart.GetTilt() > 0.9f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -60 * cart.GetTilt()), cart.cartBase.localRotation) < 0.1f);
        EngineHost.Frames(240);
        EngineHost.Hold();
        // After 240 more frames the cart is at the end, the marble has left it, and the right tilt
        // has kept the respawn count at 0.
        Assert.Equal(1.0, cart.GetPercentage());
        Near(new Vector3(0, -1.3f, 45), cart.transform.position);
        Assert.False(cart.HasMarble());
        Assert.Equal(0, marble.respawnCount);

        //The call button by the start brings the cart back empty, past the spikes
        GameObject callObject = new GameObject("Call Button");
        // The button is a solid box at x = 3. Putting the marble on it at y = 0.8 returns the cart
        // to 0 with no respawn, so the empty cart passes the spikes.
        callObject.transform.position = new Vector3(3, 0.25f, 5);
        callObject.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 1);
        MinecartCallButton call = callObject.AddComponent<MinecartCallButton>();
        call.arm = new GameObject("Arm").transform;
        call.minecart = cart;
        call.oppositeEnds = cart.GetComponentInChildren<MinecartTrigger>().railEnds;
        call.isBeginning = true;
        EngineHost.Frames(30);
        body.position = new Vector3(3, 0.8f, 5);
        EngineHost.Frames(300);
        Assert.Equal(0.0, cart.GetPercentage());
        Assert.Equal(0, marble.respawnCount);

        //Ridden again without tilting, the spikes take the marble
        EngineHost.Frames(130);
        body.position = new Vector3(0, 0.2f, 5);
        EngineHost.Frames(150);
        Assert.Equal(1, marble.respawnCount);
    }

    [Fact]
    public void TheTiltPicksTheNextTrackAtTheEndAndABlastJumpsOntoTheParallelOne()
    {
        // The first track runs from z = 5 to z = 20, then branches left and right to z = 40. The
        // parallel track starts 3 to the side of the branch point.
        SplineComputer first = Track(new Vector3(0, -1.3f, 5), new Vector3(0, -1.3f, 20));
        SplineComputer left = Track(new Vector3(0, -1.3f, 20), new Vector3(-10, -1.3f, 40));
        SplineComputer right = Track(new Vector3(0, -1.3f, 20), new Vector3(10, -1.3f, 40));
        SplineComputer parallel = Track(new Vector3(3, -1.3f, 20), new Vector3(13, -1.3f, 40));
        first.gameObject.AddComponent<MinecartTrackContinuity>().nextSplines = new[] { left, right };
        MinecartTrackJumpability jump = right.gameObject.AddComponent<MinecartTrackJumpability>();
        jump.nextTrack = parallel;
        jump.endFraction = 1;
        jump.nextEndFraction = 1;
        Object.FindObjectOfType<ModuleLists>().SetModule(1, ModuleLists.GetModuleFromName("blast").Value);
        Minecart cart = Cart(first);
        EngineHost.Frames(130);

        body.position = new Vector3(0, 0.2f, 5);
        EngineHost.Hold("d");
        EngineHost.Frames(120);
        // Holding d through the branch selects the right track. Pressing d with left ctrl then
        // moves the cart onto the parallel track, keeps its percentage within 0.05 ahead, and
        // lifts it more than 1.
        Assert.Same(right, cart.spline);
        double before = cart.GetPercentage();
        Press(2, "d", "left ctrl");
        Assert.Same(parallel, cart.spline);
        Assert.InRange(cart.GetPercentage(), before, before + 0.05);
        EngineHost.Frames(20);
        Assert.True(cart.GetJumpHeight() > 1f);
        Near(cart.cartBase.position + cart.cartBase.up * 1.5f, body.position, 0.1f);
        EngineHost.Frames(200);
        Assert.Equal(1.0, cart.GetPercentage());
        Near(new Vector3(13, -1.3f, 40), cart.transform.position);
    }

    [Fact]
    public void OffTheEndOfABossTrackTheCartFliesWithTheMarbleUntilItIsPutBackOnTheTrack()
    {
        SplineComputer track = Track(new Vector3(0, -1.3f, 5), new Vector3(0, -1.3f, 25));
        track.gameObject.AddComponent<BossMinecartTrack>();
        Minecart cart = Cart(track);
        Collider trigger = cart.GetComponentInChildren<Collider>();
        EngineHost.Frames(130);

        body.position = new Vector3(0, 0.2f, 5);
        // Waits, with a limit of 120, for the percentage to drop below 0. At that point the marble
        // moves at about 20 along z and the trigger is on layer 11, and it is back on layer 0
        // after ResetOnTrack.
        Bosses.Until(() => cart.GetPercentage() < 0, 120);
        Near(new Vector3(0, 0, 20), body.velocity, 0.5f);
        Assert.Equal(11, trigger.gameObject.layer);
        EngineHost.Frames(10);
        Assert.True(body.position.z > 27);
        // In flight the marble stays within 0.5 of a point 1.21 along the base's up from the base.
        Near(body.position - cart.cartBase.up * 1.21f, cart.cartBase.position, 0.5f);

        cart.ResetOnTrack();
        Assert.Equal(0.0, cart.GetPercentage());
        Assert.Equal(0, trigger.gameObject.layer);
        EngineHost.Frames(20);
        Assert.True(cart.GetJumpHeight() > 1f);
        Assert.True(cart.HasMarble());
    }
}
