/*
 * Builds the Morgana boss fight from bare objects and plays it through. The marble rolls into the
 * hull to start the fight, and after a marble explosion the respawner puts back a Morgana that is
 * not yet alive. The guns turn to lock on and fire bullets at the marble. Three marble bullets
 * into each gun's target turn that gun's light off, and once all four guns are hit she dies. Ship
 * builds both the placed ship and the prefab, so the respawned copy has the same parts.
 */
using UnityEngine;
using Xunit;

public class MorganaTests : BossTest
{
    //Morgana as its prefab holds it: hovering low ahead of the spawn, its hull and four guns aimed near the spawn, each with its target
    private static void Ship(GameObject ship)
    {
        ship.AddComponent<Rigidbody>().isKinematic = true;
        Sound(ship, 12);
        Title(ship, "Morgana");
        Morgana morgana = ship.AddComponent<Morgana>();
        morgana.lights = new[] { Part("Light", ship.transform).AddComponent<Light>() };
        morgana.lights[0].enabled = false;
        morgana.body = ship.GetComponent<Rigidbody>();
        morgana.explosion = EngineHost.Prefab("Explosion");
        morgana.ionCellPrefab = Bosses.Ion();
        morgana.corePrefab = Bosses.Model("Core");
        GameObject hull = Part("Hull", ship.transform);
        hull.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
        hull.AddComponent<MorganaCollider>().morgana = morgana;

        GameObject bullet = TwystTests.BulletPrefab();
        Vector3[] places = { new Vector3(-20, 0.5f, 8), new Vector3(20, 0.5f, 8), new Vector3(-12, 0.5f, 16), new Vector3(12, 0.5f, 16) };
        foreach (Vector3 place in places)
        {
            GameObject part = Part("Gun", ship.transform, place);
            // The rotation points each gun's forward from the point (0, 0.2, 5.5) towards the gun,
            // then yaws it 8 degrees, so -forward aims near that point. For example, the gun at
            // (-20, 0.5, 8) gets the direction (-20, 1.5, 10.5).
            part.transform.localRotation = Quaternion.LookRotation(place + new Vector3(0, 1.2f, 8) - new Vector3(0, 0.2f, 5.5f)) * Quaternion.Euler(0, 8, 0);
            Rigidbody body = part.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = 20;
            body.constraints = RigidbodyConstraints.FreezePosition;
            Sound(part);
            MorganaGun gun = part.AddComponent<MorganaGun>();
            gun.body = body;
            gun.morgana = morgana;
            gun.bulletPrefab = bullet;
            gun.explodePrefab = EngineHost.Prefab("Gun Explosion");
            gun.light = Part("Gun Light", part.transform).AddComponent<Light>();
            gun.hitSource = Sound(Part("Hit", part.transform));
            gun.lockOnSource = Sound(Part("Lock On", part.transform));
            GameObject target = Part("Target", part.transform);
            // The target faces back along the gun. Shoot starts each bullet 1.5 along the target's
            // forward and sends it back into the target.
            target.transform.localRotation = Quaternion.Euler(0, 180, 0);
            target.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            gun.targetRenderer = target.AddComponent<MeshRenderer>();
            gun.targetRenderer.materials = new Material[4];
            MorganaCollider collider = target.AddComponent<MorganaCollider>();
            collider.morgana = morgana;
            collider.isTarget = true;
            collider.gun = gun;
        }
    }

    public static MorganaRespawner Arena(MarbleControl marble)
    {
        GameObject songObject = Part("Morgana Song");
        Sound(songObject);
        SimpleCuttingLoopPoints song = songObject.AddComponent<SimpleCuttingLoopPoints>();
        song.clips = new SimpleCuttingLoopPoints.LoopPointClip[3];
        for (int i = 0; i < song.clips.Length; i++)
        {
            song.clips[i] = new SimpleCuttingLoopPoints.LoopPointClip { clip = LevelScene.Clip("song " + i, 10), endSample = 441000 };
        }
        MorganaRespawner respawner = Part("Morgana Respawner").AddComponent<MorganaRespawner>();
        respawner.marble = marble;
        // The prefab and the placed ship both go through Ship. Identifier, music and shots are set
        // here only on the placed ship, yet after a respawn the test still finds identifier
        // morgana with the music on clip 0.
        respawner.morganaPrefab = EngineHost.Prefab("Morgana", Ship);
        respawner.morgana = Part("Morgana", respawner.transform, new Vector3(0, 1.2f, 8));
        Ship(respawner.morgana);
        Morgana morgana = respawner.morgana.GetComponent<Morgana>();
        morgana.identifier = "morgana";
        morgana.music = song;
        morgana.intro = Shot("Morgana Intro");
        morgana.death = Shot("Morgana Death");
        return respawner;
    }

    //The marble rolls into the hull from the spawn
    private Morgana Touch(MorganaRespawner respawner)
    {
        // The hull is 4 deep around z = 8, so its front is at z = 6. The marble starts at speed 8
        // along z and holds w for 60 frames to reach it.
        body.velocity = new Vector3(0, 0, 8);
        Press(60, "w");
        return respawner.morgana.GetComponent<Morgana>();
    }

    //A marble bullet flies into the target from its front
    private static void Shoot(Transform target)
    {
        GameObject bullet = Part("Marble Bullet", null, target.position + target.forward * 1.5f);
        bullet.tag = "MarbleBullet";
        bullet.AddComponent<SphereCollider>().radius = 0.2f;
        Rigidbody body = bullet.AddComponent<Rigidbody>();
        body.useGravity = false;
        // The bullet moves at 30 back along the target's forward to cover the 1.5 gap, and it is
        // destroyed after 4 frames whether or not it hit.
        body.velocity = -target.forward * 30;
        EngineHost.Frames(4);
        Object.Destroy(bullet);
    }

    [Fact]
    public void TheMarbleStartsMorganaWhoseGunsFireUntilTheirTargetsAreShotAndARespawnPutsHerBack()
    {
        MorganaRespawner respawner = Arena(marble);
        EngineHost.Frames(2);
        Morgana first = Touch(respawner);
        Assert.True(first.IsAlive());
        // Touching starts the fight on clip 2 with sound and light on. After the explosion the old
        // Morgana is destroyed, and a new one, not yet alive, stands at (0, 1.2, 8) on clip 0.
        Assert.Equal(2, first.music.GetClipNumber());
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        Assert.True(first.lights[0].enabled);
        EngineHost.Frames(160);
        marble.Explode();
        EngineHost.Frames(100);
        Assert.True(first == null);
        Morgana morgana = respawner.morgana.GetComponent<Morgana>();
        Assert.False(morgana.IsAlive());
        Assert.Equal(new Vector3(0, 1.2f, 8), morgana.transform.position);
        Assert.Equal("morgana", morgana.identifier);
        Assert.Equal(0, morgana.music.GetClipNumber());

        Touch(respawner);
        MorganaGun[] guns = morgana.GetComponentsInChildren<MorganaGun>();
        // Aim is the angle between the gun's back and the direction to the marble. After 40 frames
        // it has shrunk by more than 3 degrees and the lock-on sound plays.
        float Aim() => Vector3.Angle(-guns[0].transform.forward, body.position - guns[0].transform.position);
        float aim = Aim();
        EngineHost.Frames(40);
        Assert.True(guns[0].lockOnSource.isPlaying);
        Assert.True(Aim() < aim - 3);
        CyburBullet shot = Object.FindObjectOfType<CyburBullet>();
        Assert.True(Vector3.Angle(shot.GetComponent<Rigidbody>().velocity, body.position - shot.transform.position) < 10);
        EngineHost.Frames(6);
        Assert.True(shot.GetComponent<Rigidbody>().velocity.magnitude > 29.9f); //it makes up for its drag
        EngineHost.Frames(20);
        Assert.True(shot == null); //gone at what it hit

        // Morgana is still alive before each gun's three hits, and that gun's light is off after
        // them. After the fourth gun she is dead, the music has stopped, and Save returns True.
        foreach (MorganaGun gun in guns)
        {
            Assert.True(morgana.IsAlive());
            for (int i = 0; i < 3; i++)
            {
                Shoot(gun.targetRenderer.transform);
            }
            Assert.False(gun.light.enabled);
        }
        Assert.False(morgana.IsAlive());
        Assert.False(morgana.music.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("True", morgana.Save());
        // After 430 frames the boss is destroyed, six ion cells are present, and 150 boss ions are
        // saved.
        EngineHost.Frames(430);
        Assert.True(morgana == null);
        Assert.Equal(6, Count<IonCell>());
        Assert.Equal(150, BossFlagSaving.GetBossIons());
        NoErrors();
    }
}
