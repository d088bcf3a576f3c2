/*
 * Builds a power meter fed by three linked pistons, a water wheel with its meter, a three-segment
 * meter and a magnet. It then pushes a decoy valve and a piston and checks which callbacks,
 * wheels, sounds and lit segments follow. The build is held in a delegate so the same build can go
 * to EngineHost.Build and to Reload. Because the delegate assigns the outer locals, each run of it
 * points them at the objects it built. The calls array counts the tester, three-segment meter and
 * magnet callbacks in slots 0, 1 and 2.
 */
using UnityEngine;
using Xunit;

public class PumpTests : MachineTest
{
    [Fact]
    public void PistonsPushedPastTheirMarkPowerTheWheelAndTheWaterWheelLightsItsMeter()
    {
        PowerMeter meter = null;
        Rigidbody[] pistons = new Rigidbody[3];
        Rigidbody valve = null;
        WaterWheel water = null;
        WheelMeter3 meter3 = null;
        int[] calls = new int[3];
        System.Action content = () =>
        {
            meter = new GameObject("Power Meter").AddComponent<PowerMeter>();
            meter.thresholds = new[] { 5, 5, 5 };
            meter.meter1 = Shown("1").sharedMaterial;
            meter.meter2 = Shown("2").sharedMaterial;
            meter.meter3 = Shown("3").sharedMaterial;
            meter.meter4 = Shown("4").sharedMaterial;
            meter.meters = new Transform[3];
            meter.icons = new Renderer[3];
            PowerMeter.MeterPump pump = new PowerMeter.MeterPump { power = 5, pistons = new PistonUnswitcher[3] };
            for (int i = 0; i < 3; i++)
            {
                meter.meters[i] = new GameObject("Meter").transform;
                for (int j = 0; j < 25; j++)
                {
                    Shown("Segment", meter.meters[i]);
                }
                meter.icons[i] = Shown("Icon");
                pistons[i] = Body("Piston", new Vector3(20 + 3 * i, 5, 0));
                pistons[i].drag = 2;
                // Each piston is turned so its up axis points along -z, the direction the test
                // pushes it.
                pistons[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, Vector3.back);
                pump.pistons[i] = pistons[i].gameObject.AddComponent<PistonUnswitcher>();
            }
            for (int i = 0; i < 3; i++)
            {
                // Each piston forces the other two; with i = 1 those are pistons 2 and 0.
                pump.pistons[i].pistonsToForce = new[] { pistons[(i + 1) % 3], pistons[(i + 2) % 3] };
            }
            // Only the middle piston gets a save identifier, and its position is what the reload
            // check reads.
            pistons[1].gameObject.AddComponent<PistonSaveLoad>().identifier = "piston";
            meter.pumps = new[] { pump };
            meter.pumpSounds = new[] { Sound("Pump") };
            meter.wheel = Part<FerrisWheel>("Ferris Wheel", Vector3.zero);
            meter.wheel.speed = 30;
            meter.shower1 = new GameObject("Shower 1");
            meter.shower2 = new GameObject("Shower 2");

            valve = Body("Valve", new Vector3(20, 10, 0));
            valve.drag = 2;
            PistonTester tester = valve.gameObject.AddComponent<PistonTester>();
            // The tester watches the middle piston, not the valve it sits on.
            tester.pistons = new[] { pistons[1] };
            tester.callback.AddListener(() => calls[0]++);

            water = Part<WaterWheel>("Water Wheel", new Vector3(0, 0, 30));
            water.meter = new GameObject("Wheel Meter").AddComponent<WheelMeter>();
            water.meter.litMaterial = LevelScene.Blank("Lit");
            water.meter.segments = new[] { Shown("A"), Shown("B"), Shown("C") };
            meter3 = Part<WheelMeter3>("Wheel Meter 3", Vector3.zero);
            meter3.litMaterial = water.meter.litMaterial;
            meter3.segment1 = Shown("1");
            meter3.segment2 = Shown("2");
            meter3.segment3 = Shown("3");
            meter3.callback.AddListener(() => calls[1]++);
        };
        EngineHost.Build(content);
        MagnetControl magnet = Part<MagnetControl>("Magnet", new Vector3(-20, 0, 0));
        magnet.gameObject.AddComponent<BoxCollider>();
        magnet.mat1 = LevelScene.Blank("Dark");
        magnet.mat2 = Shown("Lit").sharedMaterial;
        magnet.gameObject.AddComponent<MeshRenderer>().sharedMaterial = magnet.mat1;
        magnet.callback.AddListener(() => calls[2]++);
        System.Func<int, Material> segment = j => meter.meters[1].GetChild(j).GetComponent<Renderer>().sharedMaterial;

        // Pushing only the valve must not count as a piston push: no callback fires, the wheel
        // stays off and segment 4 of the second meter keeps the first material.
        valve.velocity = new Vector3(0, 0, -3);
        EngineHost.Frames(60);
        Assert.Equal(0, calls[0]);
        Assert.False(meter.wheel.enabled);
        Assert.Equal(meter.meter1, segment(4));

        pistons[1].velocity = new Vector3(0, 0, -3);
        EngineHost.Frames(60);
        Assert.Equal(1, calls[0]);
        // Pushing the middle piston drives the other two out past z 1 through their forced links.
        Assert.True(pistons[0].position.z > 1 && pistons[2].position.z > 1);
        Assert.True(meter.wheel.enabled && meter.wheel.transform.localEulerAngles.z > 10);
        Assert.True(meter.pumpSounds[0].isPlaying);
        Assert.Equal(meter.meter2, segment(4));
        Assert.Equal(meter.meter3, segment(5));
        Assert.Equal(meter.meter2, meter.icons[1].sharedMaterial);
        Assert.False(meter.shower1.activeSelf);

        // The water wheel has moved to y -7.5 and lit segment B after 250 frames, and it lights
        // segment C by 290.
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
        // Segments 1 and 3 alone do not fire the callback. Once all three are lit it fires once,
        // and a repeated check does not fire it again.
        meter3.CheckSegments();
        Assert.Equal(0, calls[1]);
        meter3.LightSegment2();
        meter3.CheckSegments();
        meter3.CheckSegments();
        Assert.Equal(1, calls[1]);

        // The ball falls onto the magnet's box collider at x -20.
        Body("Ball", new Vector3(-20, 3, 0)).useGravity = true;
        EngineHost.Frames(40);
        Assert.Equal(1, calls[2]);
        Assert.True(magnet.GetComponent<Renderer>().sharedMaterial == magnet.mat2 && Playing(magnet));
        EngineHost.Frames(60);
        Assert.Equal(magnet.mat1, magnet.GetComponent<Renderer>().sharedMaterial);

        // After Reload the saved states come back, and checking the full three-segment meter does
        // not fire its callback a second time.
        Reload(content);
        EngineHost.Frame();
        Assert.True(meter.wheel.enabled && pistons[1].transform.localPosition.z < -0.7f);
        Assert.Equal(-7.5f, water.transform.localPosition.y);
        Assert.Equal(water.meter.litMaterial, water.meter.segments[2].sharedMaterial);
        Assert.Equal(meter3.litMaterial, meter3.segment2.sharedMaterial);
        meter3.CheckSegments();
        Assert.Equal(1, calls[1]);
    }
}
