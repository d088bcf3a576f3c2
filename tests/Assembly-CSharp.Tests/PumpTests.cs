using UnityEngine;
using Xunit;

public class PumpTests : MachineTest
{
    [Fact]
    public void PistonsPushedPastTheirMarkPowerTheWheelAndTheWaterWheelLightsItsMeter()
    {
        PowerMeter meter = null;
        Rigidbody[] pistons = null;
        Rigidbody valve = null;
        WaterWheel water = null;
        WheelMeter3 meter3 = null;
        MagnetControl magnet = null;
        int tested = 0, full = 0, pulled = 0;
        System.Action content = () =>
        {
            meter = new GameObject("Power Meter").AddComponent<PowerMeter>();
            meter.thresholds = new[] { 5, 5, 5 };
            meter.meter1 = LevelScene.Blank("1");
            meter.meter2 = LevelScene.Blank("2");
            meter.meter3 = LevelScene.Blank("3");
            meter.meter4 = LevelScene.Blank("4");
            meter.meters = new Transform[3];
            meter.icons = new Renderer[3];
            pistons = new Rigidbody[3];
            PowerMeter.MeterPump pump = new PowerMeter.MeterPump { power = 5, pistons = new PistonUnswitcher[3] };
            for (int i = 0; i < 3; i++)
            {
                meter.meters[i] = new GameObject("Meter " + i).transform;
                for (int j = 0; j < 25; j++)
                {
                    Shown("Segment", Vector3.zero, meter.meters[i]);
                }
                meter.icons[i] = Shown("Icon", Vector3.zero);
                pistons[i] = Body("Piston " + i, new Vector3(20 + 3 * i, 5, 0));
                pistons[i].drag = 2;
                pistons[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, Vector3.back);
                pump.pistons[i] = pistons[i].gameObject.AddComponent<PistonUnswitcher>();
            }
            for (int i = 0; i < 3; i++)
            {
                pump.pistons[i].pistonsToForce = new[] { pistons[(i + 1) % 3], pistons[(i + 2) % 3] };
            }
            pistons[1].gameObject.AddComponent<PistonSaveLoad>().identifier = "piston";
            meter.pumps = new[] { pump };
            meter.pumpSounds = new[] { Part("Pump", Vector3.zero).GetComponent<AudioSource>() };
            meter.wheel = Part<FerrisWheel>("Ferris Wheel", Vector3.zero);
            meter.wheel.speed = 30;
            meter.shower1 = new GameObject("Shower 1");
            meter.shower2 = new GameObject("Shower 2");

            valve = Body("Valve", new Vector3(20, 10, 0));
            valve.drag = 2;
            PistonTester tester = valve.gameObject.AddComponent<PistonTester>();
            tester.pistons = new[] { pistons[1] };
            tester.callback.AddListener(() => tested++);

            WheelMeter wheelMeter = new GameObject("Wheel Meter").AddComponent<WheelMeter>();
            wheelMeter.litMaterial = LevelScene.Blank("Lit");
            wheelMeter.segments = new[] { Shown("A", Vector3.zero), Shown("B", Vector3.zero), Shown("C", Vector3.zero) };
            water = Part<WaterWheel>("Water Wheel", new Vector3(0, 0, 30));
            water.meter = wheelMeter;
            water.identifier = "water";

            meter3 = new GameObject("Wheel Meter 3").AddComponent<WheelMeter3>();
            meter3.identifier = "meter3";
            meter3.litMaterial = wheelMeter.litMaterial;
            meter3.segment1 = Shown("1", Vector3.zero);
            meter3.segment2 = Shown("2", Vector3.zero);
            meter3.segment3 = Shown("3", Vector3.zero);
            meter3.callback.AddListener(() => full++);

            magnet = Part<MagnetControl>("Magnet", new Vector3(-20, 0, 0));
            magnet.gameObject.AddComponent<BoxCollider>();
            magnet.mat1 = LevelScene.Blank("Dark");
            magnet.mat2 = LevelScene.Blank("Lit");
            magnet.gameObject.AddComponent<MeshRenderer>().sharedMaterial = magnet.mat1;
            magnet.callback.AddListener(() => pulled++);
        };
        EngineHost.Build(content);

        valve.velocity = new Vector3(0, 0, -3);
        EngineHost.Frames(60);
        Assert.Equal(0, tested);
        Assert.False(meter.wheel.enabled);
        Assert.Equal(meter.meter1, meter.meters[1].GetChild(4).GetComponent<Renderer>().sharedMaterial);

        pistons[1].velocity = new Vector3(0, 0, -3);
        EngineHost.Frames(60);
        Assert.Equal(1, tested);
        Assert.True(pistons[0].position.z > 1 && pistons[2].position.z > 1);
        Assert.True(meter.wheel.enabled);
        Assert.True(meter.wheel.transform.localEulerAngles.z > 10);
        Assert.True(meter.pumpSounds[0].isPlaying);
        Assert.Equal(meter.meter2, meter.meters[1].GetChild(4).GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(meter.meter3, meter.meters[1].GetChild(5).GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(meter.meter2, meter.icons[1].sharedMaterial);
        Assert.Equal(meter.meter1, meter.icons[0].sharedMaterial);
        Assert.False(meter.shower1.activeSelf);

        water.DoWaterStuff();
        EngineHost.Frames(250);
        Assert.Equal(-7.5f, water.transform.localPosition.y);
        Assert.NotEqual(Quaternion.identity, water.transform.localRotation);
        Assert.Equal(water.meter.litMaterial, water.meter.segments[1].sharedMaterial);
        Assert.NotEqual(water.meter.litMaterial, water.meter.segments[2].sharedMaterial);
        EngineHost.Frames(40);
        Assert.Equal(water.meter.litMaterial, water.meter.segments[2].sharedMaterial);

        meter3.LightSegment1();
        meter3.LightSegment3();
        meter3.CheckSegments();
        Assert.Equal(0, full);
        meter3.LightSegment2();
        meter3.CheckSegments();
        meter3.CheckSegments();
        Assert.Equal(1, full);

        Rigidbody ball = Body("Ball", new Vector3(-20, 3, 0));
        ball.useGravity = true;
        EngineHost.Frames(40);
        Assert.Equal(1, pulled);
        Assert.Equal(magnet.mat2, magnet.GetComponent<Renderer>().sharedMaterial);
        Assert.True(Playing(magnet));
        EngineHost.Frames(60);
        Assert.Equal(magnet.mat1, magnet.GetComponent<Renderer>().sharedMaterial);

        Reload(content);
        EngineHost.Frame();
        Assert.True(meter.wheel.enabled);
        Assert.True(pistons[1].transform.localPosition.z < -0.7f);
        Assert.Equal(-7.5f, water.transform.localPosition.y);
        Assert.Equal(water.meter.litMaterial, water.meter.segments[2].sharedMaterial);
        Assert.Equal(meter3.litMaterial, meter3.segment2.sharedMaterial);
        meter3.CheckSegments();
        Assert.Equal(1, full);
    }
}
