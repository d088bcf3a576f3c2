/*
 * Tests that the clockwork sync components follow a driving transform through more than one whole
 * turn. Also tests that PhysicsMath.GetRotationAround keeps the twist inside one turn, and that a
 * hard push sets the pendulum swinging on its own and starts its cutscene. Sync builds each
 * follower by reflection, setting the public field "other" and, where the type has one,
 * "otherAxis". This lets one helper serve every sync type.
 */
using UnityEngine;
using Xunit;

public class ClockworkTests : MachineTest
{
    private static T Sync<T>(Transform other) where T : Component
    {
        T sync = Part<T>(typeof(T).Name, Vector3.zero);
        typeof(T).GetField("other").SetValue(sync, other);
        // GetField returns null for a type without otherAxis, and the null-conditional call then
        // skips the set.
        typeof(T).GetField("otherAxis")?.SetValue(sync, Vector3.forward);
        return sync;
    }

    private static float Twist(Transform t, Vector3 axis)
    {
        return PhysicsMath.GetRotationAround(t.localRotation, axis);
    }

    [Fact]
    public void TheSyncsFollowTheirDriverThroughSeveralWholeTurns()
    {
        ConstantZRotation crank = new GameObject("Crank").AddComponent<ConstantZRotation>();
        // The asserts below match a crank turned 1170 degrees, 3.25 turns, over the 180 frames.
        // The hub turns the same amount the other way.
        crank.speed = 390;
        SpaceRock hub = new GameObject("Hub").AddComponent<SpaceRock>();
        hub.axis = Vector3.up;
        hub.speed = -390;
        hub.startRotation = Quaternion.identity;
        Transform c = crank.transform;
        AxleSync gear = Sync<AxleSync>(c);
        gear.ratio = 0.5f;
        RackGearSync rack = Sync<RackGearSync>(c);
        ScrewSync screw = Sync<ScrewSync>(c);
        RigidbodySync rigid = Sync<RigidbodySync>(c);
        rigid.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        rigid.ratio = 0.5f;
        StadiumChain chain = Sync<StadiumChain>(c);
        chain.chainPrefab = EngineHost.Prefab("Link");
        MainspringSync spring = Sync<MainspringSync>(c);
        spring.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { LevelScene.Blank("Spring") };
        GenevaSync geneva = Sync<GenevaSync>(c);
        RatchetSync ratchet = Part<RatchetSync>("Ratchet", Vector3.zero);
        ratchet.pawlHub = hub.transform;
        ratchet.pawls = new GameObject("Pawls").transform;

        // The followers are created after the crank, and all run while the crank turns.
        EngineHost.Frames(180);
        crank.enabled = false;
        hub.speed = 0;
        // Three more frames let the followers settle after the crank stops; the disabled crank
        // itself stays put.
        EngineHost.Frames(3);
        // 1170 mod 360 = 90, so the reported twist is 90, not the wound angle.
        Assert.Equal(90, Twist(c, Vector3.forward), 1);
        // At ratio 0.5 the gear turns 585 degrees, which lies at 225 in the turn and is reported
        // as -135 because the twist stays within one turn.
        Assert.Equal(-135, Twist(gear.transform, Vector3.forward), 1);
        Assert.Equal(-135, Twist(rigid.transform, Vector3.up), 1);
        Assert.Equal(-19.5f, rack.transform.localPosition.y, 1);
        Assert.Equal(25.6f, screw.transform.localPosition.z, 1);
        Assert.Equal(new Vector3(-2, 0, 1), chain.transform.GetChild(0).localPosition);
        // _NumTurns reads 3.25, the whole winding count, not the wrapped angle.
        Assert.Equal(3.25f, spring.GetComponent<Renderer>().sharedMaterial.GetFloat("_NumTurns"), 2);
        Assert.Equal(150, Twist(geneva.transform, Vector3.forward), 1);
        Assert.True(Quaternion.Angle(ratchet.transform.localRotation, Quaternion.Euler(-90, 0, -1176.5f)) < 0.5f);

        // Turning the hub back the other way for 30 frames must leave the ratchet where it stopped
        // while Playing reports it as sounding.
        hub.speed = 390;
        EngineHost.Frames(30);
        Assert.True(Quaternion.Angle(ratchet.transform.localRotation, Quaternion.Euler(-90, 0, -1176.5f)) < 0.5f);
        Assert.True(Playing(ratchet));
    }

    [Fact]
    public void TheTwistStaysInOneTurnAndWindingsCountBackwardAcrossTheWrap()
    {
        Quaternion q = Quaternion.AngleAxis(90, Vector3.up);
        // 190 degrees wraps to -170, and the axis length (times 3) makes no difference.
        Assert.Equal(-170, PhysicsMath.GetRotationAround(Quaternion.AngleAxis(190, Vector3.up), Vector3.up * 3), 2);
        // Exactly 180 is reported as 180, so the upper end of the range is kept.
        Assert.Equal(180, PhysicsMath.GetRotationAround(Quaternion.AngleAxis(180, Vector3.up), Vector3.up), 2);
        // A quaternion with every component negated is the same rotation, and still gives 90.
        Assert.Equal(90, PhysicsMath.GetRotationAround(new Quaternion(-q.x, -q.y, -q.z, -q.w), Vector3.up), 2);
        // A rotation about x has no twist about up, so the result is 0.
        Assert.Equal(0, PhysicsMath.GetRotationAround(Quaternion.Euler(40, 0, 0), Vector3.up), 2);

        ConstantZRotation crank = new GameObject("Crank").AddComponent<ConstantZRotation>();
        // Running the crank backward gives the mirror image of the first test: the gear ends at
        // +135 and the rack at +19.5.
        crank.speed = -390;
        AxleSync gear = Sync<AxleSync>(crank.transform);
        gear.ratio = 0.5f;
        RackGearSync rack = Sync<RackGearSync>(crank.transform);
        // A Geneva sync whose driver never moves stays at the origin.
        GenevaSync still = Sync<GenevaSync>(new GameObject("Still").transform);
        EngineHost.Frames(180);
        crank.enabled = false;
        EngineHost.Frame();
        Assert.Equal(135, Twist(gear.transform, Vector3.forward), 1);
        Assert.Equal(19.5f, rack.transform.localPosition.y, 1);
        Assert.True(Near(still.transform, 0, 0, 0));
    }

    [Fact]
    public void ThePendulumPumpedPastItsEnergySwingsOnItsOwnAndPlaysItsCutscene()
    {
        // Fog starts on so the test can see the pendulum's start switch it off.
        RenderSettings.fog = true;
        Rigidbody bob = null;
        Pendulum pendulum = null;
        // The builder is kept in a lambda so Reload can rebuild the same scene. The captured bob
        // and pendulum then refer to the new objects.
        System.Action content = () =>
        {
            bob = Body("Pendulum", new Vector3(0, 72, -2));
            bob.mass = 10;
            pendulum = bob.gameObject.AddComponent<Pendulum>();
            pendulum.identifier = "Pendulum";
            pendulum.lights = new GameObject("Lights");
            pendulum.lights.SetActive(false);
            pendulum.cutscene = Part<Cutscene>("Cutscene", new Vector3(0, 80, -20));
            pendulum.voiceOver = pendulum.cutscene.gameObject.AddComponent<VoiceOver>();
            pendulum.music = Sound("Music");
        };
        EngineHost.Build(content);
        EngineHost.Frames(5);
        // At rest after five frames, the bob is still a free body and the lights are off.
        Assert.False(bob.isKinematic || pendulum.lights.activeSelf);

        // A push of 25 along z is enough to set it off: within ten frames the bob becomes
        // kinematic, the lights and music come on, the fog goes off, the marble is disabled and
        // the voice-over plays.
        bob.velocity = new Vector3(0, 0, 25);
        EngineHost.Frames(10);
        Assert.True(bob.isKinematic && pendulum.lights.activeSelf && pendulum.music.isPlaying);
        Assert.False(RenderSettings.fog);
        Assert.False(marble.enabled);
        Assert.True(pendulum.voiceOver.GetComponent<AudioSource>().isPlaying);
        float t = pendulum.GetPendulumT();
        EngineHost.Frames(120);
        // 120 frames advance GetPendulumT by 0.25.
        Assert.Equal(t + 0.25f, pendulum.GetPendulumT(), 2);
        // The bob's x angle follows 90 - 20 sin(2πT), with y at 0 and z at 270.
        Assert.True(Quaternion.Angle(bob.rotation, Quaternion.Euler(90 - 20 * Mathf.Sin(pendulum.GetPendulumT() * 2 * Mathf.PI), 0, 270)) < 0.5f);

        // After a reload the pendulum comes back already swinging, so its started state survives
        // the rebuild.
        Reload(content);
        EngineHost.Frames(5);
        Assert.True(bob.isKinematic && pendulum.lights.activeSelf);
    }
}
