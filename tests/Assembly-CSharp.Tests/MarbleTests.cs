/*
 * Exercises the marble's movement and lifecycle in a running level. It covers rolling relative to
 * the camera, jumping only on contact, and blast and respawn notices to registered listeners. It
 * also covers overheating, camera following, respawning through a portal, oil flow, and
 * force-field feedback. The nested Listener records each callback so tests can count them, with
 * registration and removal going through the marble. Tests step EngineHost frames between input
 * and assertions, so frame counts such as 60 and then 40 after an explosion mark when a state must
 * hold.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MarbleTests : LevelTest
{
    /// <summary>
    /// Implements both callback interfaces and only records: blasts keeps each reported position
    /// and respawns counts the calls.
    /// </summary>
    private class Listener : MonoBehaviour, HasOnBlast, HasOnRespawn
    {
        public List<Vector3> blasts = new List<Vector3>();
        public int respawns;

        public void OnBlast(Vector3 position)
        {
            blasts.Add(position);
        }

        public void OnRespawn()
        {
            respawns++;
        }
    }

    [Fact]
    public void HoldingForwardRollsTheMarbleAlongTheCamerasForward()
    {
        // At rest the body sits at y = 0.2 to two decimals, the same height the jump test expects
        // after landing.
        Assert.Equal(0.2f, body.position.y, 2);
        Press(60, "w");
        Assert.True(body.position.z > 2f);
        Assert.Equal(0f, body.position.x, 2);
        Assert.True(body.angularVelocity.x > 1f);

        // Turning with the right key must swing the camera's flat forward towards +x. Velocity is
        // then zeroed so the next roll's displacement comes from input alone, and it must move
        // more than 1 along that new forward.
        Press(30, "right");
        Vector3 forward = Vector3.ProjectOnPlane(marble.camera.transform.forward, Vector3.up).normalized;
        Assert.True(forward.x > 0.5f);
        Vector3 start = body.position;
        body.velocity = Vector3.zero;
        Press(60, "w");
        Assert.True(Vector3.Dot(body.position - start, forward) > 1f);
    }

    [Fact]
    public void TheMarbleJumpsOnlyWhileItTouchesSomething()
    {
        CheckCollision check = marble.GetComponent<CheckCollision>();
        // The starting contact normal is exactly Vector3.up, from the floor.
        Assert.True(check.isColliding);
        Assert.Equal(Vector3.up, check.normal);

        Press(2, "space");
        Assert.True(body.velocity.y > 5f);
        EngineHost.Frames(10);
        Assert.False(check.isColliding);

        // Space pressed in the air adds no lift: after three frames the vertical speed is lower
        // than before.
        float before = body.velocity.y;
        Press(3, "space");
        Assert.True(body.velocity.y < before);
        EngineHost.Frames(60);
        Assert.True(check.isColliding);
        Assert.Equal(0.2f, body.position.y, 2);
    }

    [Fact]
    public void ABlastPushesTheMarbleAndTellsEachListener()
    {
        Listener listener = new GameObject("Listener").AddComponent<Listener>();
        // The blast module goes into slot 1, which left ctrl fires in this test. After the blast
        // the listener holds one position and the body rises faster than 5.
        marble.RegisterBlast(listener);
        ModuleLists modules = Object.FindObjectOfType<ModuleLists>();
        modules.SetModule(1, ModuleLists.GetModuleFromName("blast").Value);

        Press(2, "left ctrl");
        Assert.Single(listener.blasts);
        Assert.True(body.velocity.y > 5f);

        // Once the listener is unregistered, a second blast 60 frames later leaves its list at one
        // entry, so removed listeners are not told.
        marble.UnregisterBlast(listener);
        EngineHost.Frames(60);
        Press(2, "left ctrl");
        Assert.Single(listener.blasts);
    }

    [Fact]
    public void AnExplodedMarbleRespawnsAtTheSpawnPointAndTellsEachListener()
    {
        Listener listener = new GameObject("Listener").AddComponent<Listener>();
        marble.RegisterRespawn(listener);
        Press(60, "w");

        // One frame after Explode the marble is inactive, the respawn count is already 1, an
        // explosion clone exists and the first respawn voice plays. The marble stays inactive
        // through 60 more frames and is active again after another 40.
        marble.Explode();
        EngineHost.Frame();
        Assert.False(marble.gameObject.activeSelf);
        Assert.Equal(1, marble.respawnCount);
        Assert.NotNull(GameObject.Find("Exploding Marble(Clone)"));
        Assert.True(marble.respawnVoices[0].GetComponent<AudioSource>().isPlaying);

        EngineHost.Frames(60);
        Assert.False(marble.gameObject.activeSelf);
        EngineHost.Frames(40);
        Assert.True(marble.gameObject.activeSelf);
        Assert.Equal(1, listener.respawns);
        // Back at spawn, z is 0 to one decimal and velocity is exactly zero, so the forward roll
        // before the explosion carries nothing over.
        Assert.Equal(0f, body.position.z, 1);
        Assert.Equal(Vector3.zero, body.velocity);
    }

    [Fact]
    public void OverheatingToOneExplodesTheMarbleAndRespawningCoolsIt()
    {
        // The loop heats by 0.5 each frame and stops as soon as the marble goes inactive, with a
        // cap of 240 frames. Temperature then reads exactly 1, and after the respawn it is between
        // 0 and 0.05.
        for (int i = 0; i < 240 && marble.gameObject.activeSelf; i++)
        {
            MarbleTemperature.Heat(0.5f);
            EngineHost.Frame();
        }
        Assert.False(marble.gameObject.activeSelf);
        Assert.Equal(1, marble.respawnCount);
        Assert.Equal(1f, MarbleTemperature.GetTemperature());

        EngineHost.Frames(100);
        Assert.True(marble.gameObject.activeSelf);
        Assert.InRange(MarbleTemperature.GetTemperature(), 0f, 0.05f);
    }

    [Fact]
    public void TheCameraFollowsTheMarbleAndTurnsWithYawAndPitch()
    {
        // After rolling and settling, the camera stays 2 to 3.2 from the body and more than 1.5
        // behind it on z.
        Transform camera = marble.camera.transform;
        Press(90, "w");
        EngineHost.Frames(30);
        Vector3 offset = camera.position - body.position;
        Assert.InRange(offset.magnitude, 2f, 3.2f);
        Assert.True(offset.z < -1.5f);

        // The left key swings the camera to more than 1 on the +x side of the body, and the up key
        // then lowers it by more than 0.3, so yaw and pitch come from separate keys.
        Press(40, "left");
        Vector3 turned = camera.position - body.position;
        Assert.True(turned.x > 1f);
        float height = turned.y;
        Press(20, "up");
        Assert.True((camera.position - body.position).y < height - 0.3f);
    }

    [Fact]
    public void RespawningWithAnActivePortalWaitsThereUntilCrossBringsTheMarbleOut()
    {
        // Two portals stand at x = -5 and x = 5, both at z = 10, each starting disabled. Only the
        // one the marble is put into becomes enabled.
        PortalNetwork network = new GameObject("Portals").AddComponent<PortalNetwork>();
        network.portals = new List<PortalTrigger>();
        for (int i = 0; i < 2; i++)
        {
            GameObject portalObject = new GameObject("Portal " + i);
            portalObject.transform.position = new Vector3(10 * i - 5, 1, 10);
            portalObject.AddComponent<BoxCollider>().isTrigger = true;
            portalObject.AddComponent<MeshRenderer>().sharedMaterial = LevelScene.Blank("Portal");
            portalObject.AddComponent<PortalShaderInput>();
            PortalTrigger portal = portalObject.AddComponent<PortalTrigger>();
            portal.enabled = false;
            network.portals.Add(portal);
        }
        // Reading .material gives this renderer its own material instance, which is the one whose
        // _PortalRadius is checked here.
        Material portalMaterial = network.portals[0].GetComponent<Renderer>().material;

        body.position = new Vector3(-5, 1, 10);
        EngineHost.Frames(2);
        Assert.True(network.portals[0].enabled);
        Assert.False(network.portals[1].enabled);
        // An enabled portal has a radius above 1.5. After the explosion, while the marble waits
        // inactive, the radius is -0.5. Space then brings the marble out at x = -5, z = 11, one
        // unit past the portal's z.
        Assert.True(portalMaterial.GetFloat("_PortalRadius") > 1.5f);

        marble.Explode();
        EngineHost.Frames(100);
        Assert.True(network.IsPortaling());
        Assert.True(network.portals[0].IsTransporting());
        Assert.False(marble.gameObject.activeSelf);
        Assert.Equal(-0.5f, portalMaterial.GetFloat("_PortalRadius"));

        Press(2, "space");
        Assert.False(network.IsPortaling());
        Assert.True(marble.gameObject.activeSelf);
        Assert.Equal(-5f, body.position.x, 1);
        Assert.Equal(11f, body.position.z, 1);
    }

    [Fact]
    public void OilCarriesTheMarbleAlongItsFlowAndMufflesTheGame()
    {
        // The 40 by 3 by 40 trigger, centred at y = 1, covers the start. Its flow of 4 along x
        // carries the body past x = 0.5 within 120 frames. Moving the body out to x = 30, beyond
        // the box's edge at 20, clears both the marble's oil flag and the overlay's oily flag
        // within 5 frames.
        GameObject oil = new GameObject("Oil");
        oil.transform.position = new Vector3(0, 1, 0);
        BoxCollider pool = oil.AddComponent<BoxCollider>();
        pool.isTrigger = true;
        pool.size = new Vector3(40, 3, 40);
        oil.AddComponent<OilTrigger>().flowVelocity = new Vector3(4, 0, 0);

        EngineHost.Frames(120);
        Assert.True(marble.isInOil);
        Assert.True(OverlayCamera.gameIsOily);
        Assert.True(body.position.x > 0.5f);

        body.position = new Vector3(30, 0.3f, 0);
        EngineHost.Frames(5);
        Assert.False(marble.isInOil);
        Assert.False(OverlayCamera.gameIsOily);
    }

    [Fact]
    public void JumpingOffAForceFieldRipplesItAndSwellsTheDynamoMusic()
    {
        DynamoMusic music = null;
        // This test starts its own first-level scene so that the floor's SonicSurface can be made
        // a force field and the music object added inside Build.
        EngineHost.StartScene(Scenes.firstLevel);
        EngineHost.Build(() =>
        {
            GameObject.Find("Floor").GetComponent<SonicSurface>().isForceField = true;
            music = new GameObject("Music").AddComponent<DynamoMusic>();
            music.baseLoop = music.gameObject.AddComponent<AudioSource>();
            music.jumpLayer = music.gameObject.AddComponent<AudioSource>();
            music.jumpLayer.clip = LevelScene.Clip("jump layer", 4);
        });
        EngineHost.Frames(30);
        UpdateGlassPos glass = Object.FindObjectOfType<UpdateGlassPos>();
        // Clicks are counted before the jump, so exactly one new one-shot must come from jumping
        // off the force field.
        int clicks = glass.clickSource.oneShots.Count;

        Press(2, "space");
        EngineHost.Frame();
        Assert.Equal(clicks + 1, glass.clickSource.oneShots.Count);
        Assert.True(music.jumpLayer.isPlaying);
        Assert.True(music.jumpLayer.volume > 0.9f);
        EngineHost.Frames(120);
        // The jump layer plays above 0.9 volume right after the jump and is back to 0 after 120
        // frames.
        Assert.Equal(0f, music.jumpLayer.volume);
    }
}
