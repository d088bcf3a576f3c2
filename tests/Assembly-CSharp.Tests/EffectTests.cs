/*
 * Drives the demo effect scripts, the water, wheel and heat-volume scripts and the lightning mesh
 * through counted engine frames, and checks the transforms, materials and meshes they change. Each
 * test builds its objects inside EngineHost.Build, advances with EngineHost.Frames and then
 * asserts. The expected numbers assume a 1/60 s step: 15 frames at speed 6 move the flash to z
 * 1.5.
 */
using UnityEngine;
using Xunit;

public class EffectTests : EngineTest
{
    [Fact]
    public void DemoEffectsMoveTurnStopAndDeleteWhatTheyDrive()
    {
        GameObject flash = null, spinner = null, doomed = null, beam = null;
        CFX_Demo_RotateCamera orbit = null;
        EngineHost.Build(() =>
        {
            flash = new GameObject("Flash");
            flash.AddComponent<ParticleSystem>();
            // 0.5 s is 30 frames, so the particle system is still playing at frame 15 and has
            // stopped by frame 45.
            flash.AddComponent<CFX_AutoStopLoopedEffect>().effectDuration = 0.5f;
            CFX_Demo_Translate translate = flash.AddComponent<CFX_Demo_Translate>();
            translate.speed = 6;
            translate.rotation = Vector3.zero;
            orbit = new GameObject("Orbit").AddComponent<CFX_Demo_RotateCamera>();
            orbit.transform.position = new Vector3(5, 0, 0);
            orbit.speed = 90;
            orbit.rotationCenter = new GameObject("Center").transform;
            spinner = new GameObject("Spinner");
            spinner.AddComponent<ConstantZRotation>().speed = 45;
            doomed = new GameObject("Doomed");
            doomed.AddComponent<WFX_Demo_DeleteAfterDelay>().delay = 0.5f;
            beam = new GameObject("Beam");
            beam.AddComponent<ExpandingInZ>();
            CFX_Demo_RandomDir random = new GameObject("Random").AddComponent<CFX_Demo_RandomDir>();
            random.min = new Vector3(0, 90, 0);
            random.max = new Vector3(0, 180, 0);
        });
        // The random rotation is already set when Build returns, so it is read before any frame.
        // The 0.1 margins allow for rounding when eulerAngles is rebuilt from the quaternion.
        float yaw = GameObject.Find("Random").transform.eulerAngles.y;
        Assert.InRange(yaw, 89.9f, 180.1f);

        EngineHost.Frames(15);
        Assert.True(flash.GetComponent<ParticleSystem>().isPlaying);
        // 15 frames are 0.25 s: 6 × 0.25 = 1.5 along z, and the beam has reached a quarter of its
        // full length.
        Assert.Equal(1.5f, flash.transform.position.z, 1);
        Assert.Equal(0.25f, beam.transform.localScale.z, 1);
        EngineHost.Frames(30);
        Assert.False(flash.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(flash.GetComponent<CFX_Demo_Translate>().enabled);
        Assert.False(doomed);
        // After 45 frames (0.75 s) the orbit has turned 90 × 0.75 = 67.5 degrees about the center
        // at the origin. That gives x = 5 cos 67.5 ≈ 1.91 and z = -5 sin 67.5 ≈ -4.62, while the
        // spinner at 45 deg/s reaches 33.75.
        Assert.Equal(1.91f, orbit.transform.position.x, 1);
        Assert.Equal(-4.62f, orbit.transform.position.z, 1);
        Assert.Equal(33.75f, spinner.transform.localEulerAngles.z, 0);
        float stoppedAt = flash.transform.position.z;
        // Movement ends when the effect stops at 0.5 s, so z settles near 6 × 0.5 = 3. The range
        // absorbs which frame the stop lands on.
        Assert.InRange(stoppedAt, 2.8f, 3.05f);
        EngineHost.Frames(30);
        // The beam's z scale holds at exactly 1 once grown, and with the translator disabled the
        // flash no longer moves.
        Assert.Equal(1f, beam.transform.localScale.z);
        Assert.Equal(stoppedAt, flash.transform.position.z);
    }

    [Fact]
    public void WaterWheelsAndHeatVolumesDriveTheirMaterials()
    {
        GameObject camera = null, water = null, volume = null, wheel = null;
        EngineHost.Build(() =>
        {
            camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // The camera needs a collider and a kinematic rigidbody to get trigger events from the
            // box volume while it is moved by MovePosition.
            camera.AddComponent<SphereCollider>().radius = 0.2f;
            camera.AddComponent<Rigidbody>().isKinematic = true;
            CameraHeat heat = camera.AddComponent<CameraHeat>();
            heat.volumetricEffect = new GameObject("Volumetric");
            // The volumetric renderer starts disabled, so when it turns on later, that can only be
            // the trigger's doing.
            Painted(heat.volumetricEffect).enabled = false;

            volume = new GameObject("Heat Volume");
            volume.transform.position = new Vector3(0, 0, 10);
            volume.AddComponent<BoxCollider>().isTrigger = true;
            Painted(volume).material.SetFloat("_Intensity", 0.7f);
            volume.AddComponent<CameraVolumetricTrigger>();

            water = new GameObject("Water");
            water.transform.position = new Vector3(0, -5, 0);
            Painted(water).material.mainTexture = new Texture2D(4, 4);
            water.AddComponent<WaterFlow>();

            wheel = new GameObject("Wheel");
            wheel.AddComponent<Rigidbody>().useGravity = false;
            wheel.AddComponent<SphereCollider>();
            ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
            controller.acceleration = 50;
            controller.motionVectorRenderer = Painted(wheel);
        });

        EngineHost.Hold("up");
        EngineHost.Frames(60);
        // 60 frames are 1 s, over which the texture offset has scrolled to -0.1 in y.
        Assert.Equal(-0.1f, water.GetComponent<Renderer>().material.mainTextureOffset.y, 2);
        Assert.True(wheel.GetComponent<Rigidbody>().angularVelocity.x < -10f);
        Assert.Equal(0.25f, wheel.GetComponent<Renderer>().material.GetFloat("_MotionAmount"), 2);

        Renderer effect = camera.GetComponent<CameraHeat>().volumetricEffect.GetComponent<Renderer>();
        Assert.False(effect.enabled);
        camera.GetComponent<Rigidbody>().MovePosition(new Vector3(0, 0, 10));
        // Two frames let physics apply the move and report the trigger entry before the check. The
        // intensity shown is the volume's own 0.7.
        EngineHost.Frames(2);
        Assert.True(effect.enabled);
        Assert.Equal(0.7f, effect.material.GetFloat("_Intensity"));
        camera.GetComponent<Rigidbody>().MovePosition(new Vector3(0, 0, 20));
        EngineHost.Frames(2);
        // Moving to z 20 leaves the box around z 10, and the effect is hidden again.
        Assert.False(effect.enabled);
    }

    [Fact]
    public void TheLightningTestDrawsItsBoltBetweenItsPoints()
    {
        GameObject bolt = null;
        EngineHost.Build(() =>
        {
            bolt = new GameObject("Bolt");
            bolt.transform.position = new Vector3(0, 2, 0);
            bolt.AddComponent<MeshFilter>();
            bolt.AddComponent<LightningMeshGeneration>();
            bolt.AddComponent<LightningTest>();
        });
        EngineHost.Frame();
        Bounds bounds = bolt.GetComponent<MeshFilter>().mesh.bounds;
        // The bolt spans x from -5 to 5 around the object and stays thin in y.
        Assert.Equal(-5f, bounds.min.x, 1);
        Assert.Equal(5f, bounds.max.x, 1);
        Assert.True(bounds.size.y < 1.5f);
        Vector3[] first = bolt.GetComponent<MeshFilter>().mesh.vertices;
        EngineHost.Frame();
        // Vertices are regenerated each frame, so two frames in a row give different meshes.
        Assert.NotEqual(first, bolt.GetComponent<MeshFilter>().mesh.vertices);

        // Equal start and end points make the generator produce no vertices.
        bolt.GetComponent<LightningMeshGeneration>().set_points(Vector3.zero, Vector3.zero);
        EngineHost.Frame();
        Assert.Empty(bolt.GetComponent<MeshFilter>().mesh.vertices);
    }
}
