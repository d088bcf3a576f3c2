/*
 * Checks the orrery's timed switches, its two doors and their cutscene, that the opened doors
 * survive a reload, and that the sun kills the marble while a space rock turns. Hit sets the
 * marble beside a switch and rolls it in. The main test passes one content action to MachineTest's
 * Build and Reload, so the same objects are built both times.
 */
using UnityEngine;
using Xunit;

public class OrreryTests : MachineTest
{
    /// <summary>
    /// The marble starts 1.5 units to the side given by the sign of side, moving at 4 toward the
    /// switch, and gets 30 frames to hit it.
    /// </summary>
    private void Hit(TimeActivated target, float side)
    {
        body.position = target.transform.position + new Vector3(-1.5f * side, -0.3f, 0);
        body.velocity = new Vector3(4 * side, 0, 0);
        EngineHost.Frames(30);
    }

    [Fact]
    public void TheDoorsOpenOnlyWhileEveryTimedSwitchIsActiveAndTheSunsShellKills()
    {
        SunDoor sunDoor = null;
        CentralDoor central = null;
        TimeActivated a = null, b = null;
        System.Action content = () =>
        {
            a = Part<TimeActivated>("A", new Vector3(5, 0.5f, 8));
            b = Part<TimeActivated>("B", new Vector3(-5, 0.5f, 8));
            foreach (TimeActivated t in new[] { a, b })
            {
                t.gameObject.AddComponent<BoxCollider>();
                // Each switch stays active for 2 s, which is 120 frames.
                t.activeTime = 2;
            }
            Cutscene cutscene = Part<Cutscene>("Cutscene", new Vector3(0, 10, 0));
            cutscene.gameObject.AddComponent<VoiceOver>();
            cutscene.length = 1;
            sunDoor = Part<SunDoor>("Sun Door", new Vector3(0, 5, 20));
            central = Part<CentralDoor>("Central Door", new Vector3(0, 5, -20));
            sunDoor.activators = central.activators = new[] { a, b };
            sunDoor.cutscene = central.cutscene = cutscene;
        };
        EngineHost.Build(content);

        Hit(a, 1);
        Assert.True(a.IsActive() && !b.IsActive());
        // By the time b is hit, a's window has run out. Only b is active, and the sun door has not
        // turned.
        EngineHost.Frames(120);
        Hit(b, -1);
        Assert.True(b.IsActive() && !a.IsActive());
        Assert.Equal(Quaternion.identity, sunDoor.transform.localRotation);
        Assert.True(Playing(b) && !Playing(sunDoor));

        // Hitting a within b's window makes both switches active, which starts the sun door and
        // its cutscene and disables the marble.
        Hit(a, 1);
        Assert.True(Playing(sunDoor) && Playing(sunDoor.cutscene));
        Assert.False(marble.enabled);
        EngineHost.Frames(360);
        Assert.False(a.IsActive());
        Assert.Equal(5, sunDoor.transform.localEulerAngles.x, 2);
        Assert.Equal(0.05f, central.transform.localScale.z, 3);

        // After the reload, both doors keep their opened pose without playing again.
        Reload(content);
        EngineHost.Frame();
        Assert.Equal(5, sunDoor.transform.localEulerAngles.x, 2);
        Assert.Equal(0.05f, central.transform.localScale.z, 3);
        Assert.False(Playing(sunDoor) || Playing(central));

        SpaceRock rock = new GameObject("Rock").AddComponent<SpaceRock>();
        rock.axis = Vector3.up;
        rock.speed = 30;
        rock.startRotation = Quaternion.identity;
        new GameObject("Sun").AddComponent<AudioSource>().gameObject.AddComponent<OrrerySun>();
        MarbleControl control = Object.FindObjectOfType<MarbleControl>();
        // At z 145 the marble is expected to be killed by the sun: one respawn, with the control
        // left disabled.
        control.GetComponent<Rigidbody>().position = new Vector3(0, 0.2f, 145);
        EngineHost.Frames(60);
        Assert.Equal(1, control.respawnCount);
        Assert.False(control.enabled);
        // Turning 30 degrees per second about the up axis for 60 frames gives 30 degrees.
        Assert.True(Quaternion.Angle(rock.transform.rotation, Quaternion.Euler(0, 30, 0)) < 1);
    }
}
