/*
 * Builds small belfry scenes from Part and Box pieces, calls Put at spots on them and steps
 * frames, then checks what the belfry scripts do to the pieces and to body. Three scenes are
 * covered. A bell ding switches platform colliders off and on by distance, buttons, a wheel, a
 * lift, a cannon and moving pieces respond, and a crank turned one way opens shutters, lights a
 * window and brightens the ambient light.
 */
using UnityEngine;
using Xunit;

public class BelfryTests : MachineTest
{
    /// <summary>
    /// A part counts as solid while its Collider is enabled. GetComponent must find one, as on the
    /// Box pieces.
    /// </summary>
    private static bool Solid(Component part)
    {
        return part.GetComponent<Collider>().enabled;
    }

    [Fact]
    public void ADingRipplesThroughTheBellPlatforms()
    {
        Part<BellFadeManager>("Bell Fades", Vector3.zero);
        // Near is 4 units past the bell at z 62 and far is 22 past it. Close, at z 10, is 52 units
        // behind.
        BellFadePlatform near = Box<BellFadePlatform>("Near", new Vector3(0, 3, 66), new Vector3(2, 0.2f, 2));
        BellFadePlatform far = Box<BellFadePlatform>("Far", new Vector3(0, 3, 84), new Vector3(2, 0.2f, 2));
        near.gameObject.AddComponent<MeshRenderer>().sharedMaterial = far.gameObject.AddComponent<MeshRenderer>().sharedMaterial = off;
        BellFadePlatform close = Box<BellFadePlatform>("Close", new Vector3(0, 3, 10), new Vector3(2, 0.2f, 2));
        close.gameObject.AddComponent<MeshRenderer>().sharedMaterial = off;
        BelfryPlatformBell bell = Part<BelfryPlatformBell>("Bell", new Vector3(0, 1, 62));
        bell.bell = bell.transform;
        bell.mallet = Part("Mallet", Vector3.zero).transform;
        bell.ding = bell.GetComponent<AudioSource>();
        // The blast module goes in slot 1. The left ctrl press below is what makes the bell ding.
        Object.FindObjectOfType<ModuleLists>().SetModule(1, ModuleLists.GetModuleFromName("blast").Value);
        Put(new Vector3(0, 0.2f, 60));
        EngineHost.Frames(2);
        Assert.False(Solid(near));

        Press(2, "left ctrl");
        Assert.True(bell.ding.isPlaying);
        // 45 frames after the ding, near (4 away) is solid and far (22 away) is not, and near's
        // _FadeT is still within 0.1 of 0. After 187 more frames, all three are off. 66 further
        // frames bring near and far back.
        EngineHost.Frames(45);
        Assert.True(Solid(near) && !Solid(far));
        Assert.InRange(near.GetComponent<Renderer>().material.GetFloat("_FadeT"), 0, 0.1f);
        EngineHost.Frames(187);
        Assert.False(Solid(near) || Solid(far) || Solid(close));
        EngineHost.Frames(66);
        Assert.True(Solid(near) && Solid(far));
    }

    [Fact]
    public void SwitchesAndLiftsMoveAsTheirCodeSays()
    {
        BelfrySlider slider = Part<BelfrySlider>("Slider", new Vector3(50, 0, 0));
        BelfryButton button = Box<BelfryButton>("Button", new Vector3(5, 0, 0), new Vector3(1, 0.4f, 1));
        button.callback.AddListener(slider.IncreasePosition);
        Box<BelfryButton2>("Button Rim", new Vector3(8, 0, 0), new Vector3(1, 0.4f, 1)).button = button;
        BelfryWheelButton wheel = Box<BelfryWheelButton>("Wheel Button", new Vector3(11, 0, 0), new Vector3(1, 0.4f, 1));
        wheel.wheel = In(wheel.transform);
        wheel.wheel2 = In(wheel.transform);
        BelfryElevator lift = Box<BelfryElevator>("Lift", new Vector3(20, 0, 0), new Vector3(3, 0.2f, 3));
        lift.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        lift.height = 10;
        Box<BelfryCannon>("Cannon", new Vector3(30, 0.5f, 0), Vector3.one).GetComponent<Collider>().isTrigger = true;
        BelfryPiston piston = Part<BelfryPiston>("Piston", Vector3.zero);
        BelfryPistonLR pistonLR = Part<BelfryPistonLR>("Piston LR", Vector3.zero);
        // With startT 1, 30 frames leave the piston at local y -3 and the left-right piston at x
        // 3. The treadmill moves from z -19 to y 146.5, z -57.75.
        piston.startT = pistonLR.startT = 1;
        BelfryTreadmill tread = Part<BelfryTreadmill>("Tread", new Vector3(0, 0, -19));
        EngineHost.Frames(30);
        Assert.Equal(-3f, piston.transform.localPosition.y, 1);
        Assert.Equal(3f, pistonLR.transform.localPosition.x, 1);
        Assert.Equal(146.5f, tread.transform.localPosition.y);
        Assert.Equal(-57.75f, tread.transform.localPosition.z, 2);

        // After 90 frames with the body put on the button, the button sits at y -0.3 and its
        // callback has moved the slider to local x 3.
        Put(new Vector3(5, 1, 0));
        EngineHost.Frames(90);
        Assert.Equal(-0.3f, button.transform.position.y, 3);
        Assert.Equal(3f, slider.transform.localPosition.x);
        Put(new Vector3(8, 1, 0));
        EngineHost.Frames(30);
        // Two DecreasePosition calls return the slider to local x 0 within 90 frames.
        slider.DecreasePosition();
        slider.DecreasePosition();
        EngineHost.Frames(90);
        Assert.Equal(0f, slider.transform.localPosition.x, 3);

        // The wheel's saved value grows while the body is on it: "45" after 45 frames, then "90"
        // after 40 more. By then the wheel faces within 10 degrees of Euler(-90, 0, 45).
        Put(new Vector3(11, 1, 0));
        EngineHost.Frames(45);
        Assert.Equal("45", wheel.Save());
        EngineHost.Frames(40);
        Assert.Equal("90", wheel.Save());
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 45), wheel.wheel.localRotation) < 10);

        // The lift rises to its height of 10 within 330 frames and carries the body above that.
        Put(new Vector3(20, 1, 0));
        EngineHost.Frames(330);
        Assert.Equal(10f, lift.transform.position.y, 2);
        Assert.True(body.position.y > 10);

        // One frame inside the cannon's trigger leaves the body moving up at 29.5 to 30 units per
        // second.
        Put(new Vector3(30, 0.5f, 0));
        EngineHost.Frame();
        Assert.InRange(body.velocity.y, 29.5f, 30);
    }

    [Fact]
    public void TheCrankOpensTheShuttersAndBrightensTheLight()
    {
        Part<BelfryAmbientLight>("Ambient Light", Vector3.zero);
        BelfryShutter shutter = Part<BelfryShutter>("Shutter", new Vector3(0, 5, 20));
        shutter.music = Part<VerticalMixingSynced>("Belfry Music", Vector3.zero);
        shutter.music.musics = new[] { shutter.music.GetComponent<AudioSource>() };
        shutter.slats = new Transform[24];
        // The shutter gets 24 child slats, and the last one, index 23, is the one checked.
        for (int i = 0; i < 24; i++)
        {
            shutter.slats[i] = In(shutter.transform);
        }
        int opened = 0;
        shutter.callback.AddListener(() => opened++);
        BelfryWindowCrank crank = Part<BelfryWindowCrank>("Crank", Vector3.zero);
        crank.wheel = Box<Rigidbody>("Crank Wheel", new Vector3(5, 1, 5), Vector3.one);
        crank.wheel.transform.rotation = Quaternion.Euler(-90, 0, 0);
        crank.wheel.useGravity = false;
        crank.wheel.angularDrag = 0;
        crank.shutter = shutter;
        crank.light = new GameObject("Window Light").AddComponent<Light>();
        crank.color = Color.white;
        crank.lightRenderers = new[] { Shown("Window") };
        crank.lightRenderers[0].sharedMaterial = off;
        crank.bigPortal = Part<BigPortalManager>("Big Portal", Vector3.zero);
        crank.bigPortal.chime = crank.bigPortal.GetComponent<AudioSource>();
        crank.bigPortal.portal = new GameObject("Portal");
        crank.bigPortal.portalColor = Part<BigPortalColor>("Portal Colour", Vector3.zero);
        crank.bigPortal.portalColor.light = crank.bigPortal.portalColor.gameObject.AddComponent<Light>();
        EngineHost.Frames(2);
        // Spinning at +7 about y while nudging the wheel one unit right does not open the shutter.
        // After 30 frames the wheel is back at (5, 1, 5), slat 23 is at -11.5, the music is silent
        // and no chime plays.
        crank.wheel.angularVelocity = new Vector3(0, 7, 0);
        crank.wheel.position += Vector3.right;
        EngineHost.Frames(30);
        Assert.Equal(new Vector3(5, 1, 5), crank.wheel.position);
        Assert.Equal(-11.5f, shutter.slats[23].localPosition.y);
        Assert.Equal(0f, shutter.music.musics[0].volume);
        Assert.False(crank.bigPortal.chime.isPlaying);

        // Spinning at -7 does open it. The chime starts within 30 frames and slat 23 is partly
        // raised. After 120 more frames the callback has fired once, slat 23 is at 0.5 and the
        // light intensity is 3.
        crank.wheel.angularVelocity = new Vector3(0, -7, 0);
        EngineHost.Frames(30);
        Assert.True(crank.bigPortal.chime.isPlaying);
        Assert.InRange(shutter.slats[23].localPosition.y, -11f, -6f);
        EngineHost.Frames(120);
        Assert.Equal(1, opened);
        Assert.Equal(0.5f, shutter.slats[23].localPosition.y);
        Assert.Equal(3f, crank.light.intensity);
        Assert.Equal(1f, crank.lightRenderers[0].material.GetFloat("_PortionY"));
        Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 0.2f), RenderSettings.ambientLight);
        Assert.True(shutter.music.musics[0].volume > 0.5f);
    }
}
