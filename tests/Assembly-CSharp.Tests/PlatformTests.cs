/*
 * Builds five moving platforms and a bounce mushroom in one scene, then steps the engine in
 * batches of frames and checks each part's pose and sound against the elapsed time. At speed 90
 * the turner reaches 45 degrees after 30 frames and 90 after 300. The second figure is 450 degrees
 * wrapped, so each batch is read as 60 frames per simulated second.
 */
using UnityEngine;
using Xunit;

public class PlatformTests : MachineTest
{
    private static T Platform<T>(float x) where T : Component
    {
        // Each platform hangs under its own track at a distinct x, named after its component type,
        // so the parts never touch.
        Transform track = new GameObject("Track").transform;
        track.position = new Vector3(x, 5, 0);
        Rigidbody platform = Body(typeof(T).Name, Vector3.zero, track);
        // Being kinematic, the body is moved only by the platform script and is not pulled by
        // gravity.
        platform.isKinematic = true;
        return platform.gameObject.AddComponent<T>();
    }

    [Fact]
    public void PlatformsMoveAlongTheirPathsAndTheMushroomBouncesTheMarble()
    {
        SlidingPlatform slider = Platform<SlidingPlatform>(10);
        RotatePlatform turner = Platform<RotatePlatform>(20);
        turner.axis = Vector3.up;
        turner.speed = 90;
        WigglePlatform wiggler = Platform<WigglePlatform>(30);
        wiggler.phase = 0.25f;
        UpDownPusher pusher = Platform<UpDownPusher>(40);
        pusher.startY = 1;
        ZAxisSine rocker = Platform<ZAxisSine>(50);
        rocker.amplitude = 30;
        rocker.period = 4;
        rocker.GetComponent<AudioSource>().pitch = 3;
        BounceMushroom mushroom = Part<BounceMushroom>("Mushroom", new Vector3(0, 0, 8));
        BoxCollider cap = mushroom.gameObject.AddComponent<BoxCollider>();
        cap.center = Vector3.up;
        cap.size = new Vector3(2, 2, 2);
        EngineHost.Frames(30);

        Assert.Equal(7, slider.transform.position.y, 0);
        Assert.True(Near(turner.transform, 0, 45, 0));
        Assert.True(Near(wiggler.transform, -60, 0, 0));
        Assert.Equal(10, pusher.transform.position.y, 0);
        Assert.Equal(1, pusher.GetComponent<AudioSource>().volume);
        Assert.Equal(3.175f, rocker.GetComponent<AudioSource>().pitch);

        EngineHost.Frames(30);
        Assert.True(Near(rocker.transform, 90, 0, 30));
        Assert.Equal(0, rocker.GetComponent<AudioSource>().volume, 3);
        Assert.Equal(6, pusher.transform.position.y, 0);
        EngineHost.Frames(240);
        // After 300 frames in all the turner has made 450 degrees, which reads as 90.
        Assert.Equal(17, slider.transform.position.y, 0);
        Assert.True(Near(turner.transform, 0, 90, 0));
        Assert.True(Near(wiggler.transform, 0, 0, 0));
        Assert.Equal(0, pusher.GetComponent<AudioSource>().volume);

        // The marble is dropped onto the mushroom's cap, whose 2-unit box spans y 0 to 2 above the
        // mushroom at z 8.
        body.position = new Vector3(0, 3, 8);
        EngineHost.Frames(20);
        Assert.True(body.velocity.y > 15);
        Assert.True(Playing(mushroom));
        Assert.NotEqual(Vector3.one, mushroom.transform.localScale);
    }
}
