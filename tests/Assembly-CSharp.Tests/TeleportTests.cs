/*
 * Places trigger zones around the marble and checks parts that move the marble or toggle scene
 * objects. Zone makes a trigger cube of the given size named after the component type. Put moves
 * the marble, stops it and runs a few frames so triggers can react. The test covers a warp tile,
 * the paired left and right stealth teleports, a teleport room, the trippy tubes, the exterior
 * toggle that follows the camera, and a flip-flop that resets when the marble respawns.
 */
using UnityEngine;
using Xunit;

public class TeleportTests : MachineTest
{
    private static T Zone<T>(Vector3 position, float size = 1) where T : Component
    {
        BoxCollider zone = Part<BoxCollider>(typeof(T).Name, position);
        zone.isTrigger = true;
        zone.size = Vector3.one * size;
        return zone.gameObject.AddComponent<T>();
    }

    private void Put(float x, float y, float z, int frames = 2)
    {
        body.position = new Vector3(x, y, z);
        body.velocity = Vector3.zero;
        EngineHost.Frames(frames);
    }

    [Fact]
    public void WarpsAndTeleportsMoveTheMarbleByTheirOffsetsAndTheFlipFlopResetsOnRespawn()
    {
        GameObject camera = Camera.main.gameObject;
        // Unity sends trigger messages only when one side has a Rigidbody. The kinematic body and
        // trigger sphere let the camera register inside the 10-unit DisableExterior zone at the
        // origin.
        camera.AddComponent<Rigidbody>().isKinematic = true;
        camera.AddComponent<SphereCollider>().isTrigger = true;
        DisableExterior inside = Zone<DisableExterior>(Vector3.zero, 10);
        inside.exterior = new GameObject("Exterior");
        Zone<WarpTile>(new Vector3(20, 0.5f, 0)).destination = Part("Destination", new Vector3(20, 0.5f, 40)).transform;
        StealthTeleportControl control = new GameObject("Control").AddComponent<StealthTeleportControl>();
        control.rightOffset = new Vector3(0, 0, 30);
        control.leftOffset = new Vector3(0, 0, -30);
        StealthTeleport left = Zone<StealthTeleport>(new Vector3(-20, 0.5f, 0));
        StealthTeleport right = Zone<StealthTeleport>(new Vector3(-20, 0.5f, 3));
        left.control = right.control = control;
        right.type = StealthTeleport.TriggerType.RIGHT;
        Zone<SCTeleRoom>(new Vector3(0, 0, -40), 20);
        TrippyTubes tubes = new GameObject("Tubes").AddComponent<TrippyTubes>();
        tubes.transform.position = new Vector3(100, 0, 0);
        tubes.frontTube = new GameObject("Front Tube");
        tubes.backTube = new GameObject("Back Tube");
        tubes.frontCap = new GameObject("Front Cap");
        tubes.backCap = new GameObject("Back Cap");
        tubes.controlRoom = new GameObject("Control Room");
        EngineHost.Frames(5);
        Assert.False(inside.exterior.activeSelf);

        Put(20, 0.2f, 0);
        Assert.Equal(40, body.position.z, 1);
        // The left pad moves nothing while z stays 0. After the right pad has sent the marble to
        // 33, stepping on the left pad applies leftOffset and leaves it at -30.
        Put(-20, 0.2f, 0);
        Assert.Equal(0, body.position.z, 1);
        Put(-20, 0.2f, 3);
        Assert.Equal(33, body.position.z, 1);
        Put(-20, 0.2f, 3);
        Put(-20, 0.2f, 0);
        Assert.Equal(-30, body.position.z, 1);

        Put(0, 0.2f, -40);
        Put(0, 7, -40);
        // Leaving the teleport room from y 7 ends at y -5, checked to the nearest whole unit.
        Assert.Equal(-5, body.position.y, 0);
        Put(100, 0.2f, 55);
        // Entering the tubes at z 55 lands the marble at z -25. It switches the back tube and the
        // front cap on and the front tube and the back cap off, and moves the control room to
        // local z -40.
        Assert.Equal(-25, body.position.z, 1);
        Assert.True(tubes.backTube.activeSelf && tubes.frontCap.activeSelf);
        Assert.False(tubes.frontTube.activeSelf || tubes.backCap.activeSelf);
        Assert.Equal(-40, tubes.controlRoom.transform.localPosition.z);
        Assert.True(inside.exterior.activeSelf);

        Transform hall = new GameObject("Hall").transform;
        hall.position = new Vector3(30, 0, -30);
        hall.rotation = Quaternion.Euler(0, 90, 0);
        // The flip-flop sits 5 units along the hall's local x. The hall is rotated 90° about y, so
        // the local rotations below are relative to the hall.
        SpookyFlipFlop flip = Part<SpookyFlipFlop>("Flip Flop", new Vector3(5, 0, 0), hall);
        flip.ball = new GameObject("Ball");
        Put(30, 0.2f, -30, 60);
        Assert.False(flip.ball.activeSelf);
        Put(30, 0.2f, -38);
        Assert.Equal(Quaternion.Euler(0, 180, 0), flip.transform.localRotation);
        // After the marble dies and respawns, the flip-flop's ball shows again and its rotation is
        // back to identity.
        marble.Die();
        EngineHost.Frames(100);
        Assert.True(flip.ball.activeSelf);
        Assert.Equal(Quaternion.identity, flip.transform.localRotation);
    }
}
