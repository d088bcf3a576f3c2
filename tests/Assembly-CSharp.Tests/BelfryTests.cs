using UnityEngine;
using Xunit;

public class BelfryTests : MachineTest
{
    private static bool Solid(Component part)
    {
        return part.GetComponent<Collider>().enabled;
    }

    [Fact]
    public void ABlastOrTheMalletDingsTheBellAndItsRippleMakesPlatformsSolidForThreeSeconds()
    {
        Part<BellFadeManager>("Bell Fades", Vector3.zero);
        BellFadePlatform near = Part<BellFadePlatform>("Near", new Vector3(0, 3, 66), new Vector3(2, 0.2f, 2));
        BellFadePlatform far = Part<BellFadePlatform>("Far", new Vector3(0, 3, 84), new Vector3(2, 0.2f, 2));
        near.gameObject.AddComponent<MeshRenderer>().sharedMaterial = far.gameObject.AddComponent<MeshRenderer>().sharedMaterial = off;
        BelfryPlatformBell bell = Part<BelfryPlatformBell>("Bell", new Vector3(0, 1, 62));
        bell.bell = bell.transform;
        bell.mallet = Part<Transform>("Mallet", Vector3.zero);
        bell.ding = bell.GetComponent<AudioSource>();
        Object.FindObjectOfType<ModuleLists>().SetModule(1, ModuleLists.GetModuleFromName("blast").Value);
        Put(new Vector3(0, 0.2f, 60));
        EngineHost.Frames(2);
        Assert.False(Solid(near));

        Press(2, "left ctrl");
        Assert.True(bell.ding.isPlaying);
        EngineHost.Frames(45);
        Assert.True(Solid(near) && !Solid(far));
        Assert.InRange(near.GetComponent<Renderer>().material.GetFloat("_FadeT"), 0, 0.1f);
        EngineHost.Frames(187);
        Assert.False(Solid(near) || Solid(far));
        EngineHost.Frames(66);
        Assert.True(Solid(near) && Solid(far));
    }

    [Fact]
    public void ButtonsAWheelASliderALiftPistonsATreadmillAndTheCannonMoveAsTheirCodeSays()
    {
        BelfrySlider slider = Part<BelfrySlider>("Slider", new Vector3(50, 0, 0));
        BelfryButton button = Part<BelfryButton>("Button", new Vector3(5, 0, 0), new Vector3(1, 0.4f, 1));
        button.callback.AddListener(slider.IncreasePosition);
        Part<BelfryButton2>("Button Rim", new Vector3(8, 0, 0), new Vector3(1, 0.4f, 1)).button = button;
        BelfryWheelButton wheel = Part<BelfryWheelButton>("Wheel Button", new Vector3(11, 0, 0), new Vector3(1, 0.4f, 1));
        wheel.wheel = Part<Transform>("Wheel", Vector3.zero);
        wheel.wheel2 = Part<Transform>("Wheel 2", Vector3.zero);
        BelfryElevator lift = Part<BelfryElevator>("Lift", new Vector3(20, 0, 0), new Vector3(3, 0.2f, 3));
        lift.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        lift.height = 10;
        Part<BelfryCannon>("Cannon", new Vector3(30, 0.5f, 0), Vector3.one).GetComponent<Collider>().isTrigger = true;
        BelfryPiston piston = Part<BelfryPiston>("Piston", Vector3.zero);
        BelfryPistonLR pistonLR = Part<BelfryPistonLR>("Piston LR", Vector3.zero);
        piston.startT = pistonLR.startT = 1;
        BelfryTreadmill tread = Part<BelfryTreadmill>("Tread", new Vector3(0, 0, -19));
        EngineHost.Frames(30);
        Assert.Equal(-3f, piston.transform.localPosition.y, 1);
        Assert.Equal(3f, pistonLR.transform.localPosition.x, 1);
        Assert.Equal(146.5f, tread.transform.localPosition.y);
        Assert.Equal(-57.75f, tread.transform.localPosition.z, 2);

        Put(new Vector3(5, 1, 0));
        EngineHost.Frames(90);
        Assert.Equal(-0.3f, button.transform.position.y, 3);
        Assert.Equal(3f, slider.transform.localPosition.x);
        Put(new Vector3(8, 1, 0));
        EngineHost.Frames(30);
        slider.DecreasePosition();
        slider.DecreasePosition();
        EngineHost.Frames(90);
        Assert.Equal(0f, slider.transform.localPosition.x, 3);

        Put(new Vector3(11, 1, 0));
        EngineHost.Frames(45);
        Assert.Equal("45", wheel.Save());
        EngineHost.Frames(40);
        Assert.Equal("90", wheel.Save());
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 45), wheel.wheel.localRotation) < 10);

        Put(new Vector3(20, 1, 0));
        EngineHost.Frames(330);
        Assert.Equal(10f, lift.transform.position.y, 2);
        Assert.True(body.position.y > 10);

        Put(new Vector3(30, 0.5f, 0));
        EngineHost.Frame();
        Assert.InRange(body.velocity.y, 29.5f, 30);
    }
}
