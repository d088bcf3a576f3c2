/*
 * Builds the Twyst boss scene in code and plays one fight against it. Tower puts together the
 * boss, its two music tracks and five segments that all share the bullet prefab from BulletPrefab.
 * The test activates the boss, waits for the music and turning, then calls Ram on four segments
 * with the marble's body. It then checks the save string, marble control and what is left once the
 * boss object is gone.
 */
using UnityEngine;
using Xunit;

public class TwystTests : BossTest
{
    public static VerticalMixingLoopPoints Music(string name)
    {
        GameObject music = Part(name);
        VerticalMixingLoopPoints mixing = music.AddComponent<VerticalMixingLoopPoints>();
        // Each track is one looping source; Sound is given 30 here, while the segment sounds take
        // the default.
        mixing.sources = new[] { Sound(music, 30) };
        mixing.fadeTime = 1;
        return mixing;
    }

    public static GameObject BulletPrefab()
    {
        return EngineHost.Prefab("Cybur Bullet", bullet =>
        {
            Rigidbody body = bullet.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = 0.05f;
            body.drag = 0.1f;
            bullet.AddComponent<SphereCollider>().radius = 0.25f;
            bullet.AddComponent<CyburBullet>();
        });
    }

    //Twyst's five turning segments in a row ahead of the spawn, each with its button low on one side and a turret
    public static Twyst Tower()
    {
        GameObject tower = Part("Twyst", null, new Vector3(0, 0, 20));
        Title(tower, "Twyst");
        Twyst twyst = tower.AddComponent<Twyst>();
        twyst.identifier = "twyst";
        twyst.cutscene = Shot("Twyst Shot");
        twyst.ionCellPrefab = Bosses.Ion();
        twyst.corePrefab = Bosses.Model("Core");
        twyst.explosion = EngineHost.Prefab("Explosion");
        twyst.music = Music("Level Music");
        twyst.bossMusic = Music("Twyst Music");
        // One bullet prefab is made here and shared by all five segments.
        GameObject bullet = BulletPrefab();
        twyst.segments = new TwystSegment[5];
        for (int i = 0; i < twyst.segments.Length; i++)
        {
            // x is 16 * i - 32, so the segments sit at -32, -16, 0, 16 and 32, centred on the
            // tower.
            GameObject part = Part("Segment " + i, tower.transform, new Vector3(16 * i - 32, 1.4f, 0));
            part.AddComponent<Rigidbody>().isKinematic = true;
            Sound(part);
            TwystSegment segment = twyst.segments[i] = part.AddComponent<TwystSegment>();
            segment.turret = Bone("Turret", part.transform, new Vector3(0, 3, 0));
            segment.button = Bone("Button", part.transform, new Vector3(0, 5, 0.9f));
            segment.button.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 1.5f;
            segment.bulletPrefab = bullet;
            segment.oneShotSource = Sound(Part("Shots", part.transform));
            segment.shootClip = LevelScene.Clip("shoot", 0.2f);
            segment.dieClip = LevelScene.Clip("die", 0.5f);
        }
        return twyst;
    }

    //Rolls the marble into the segment's button from outside
    internal static void Ram(TwystSegment segment, Rigidbody body)
    {
        // This is the flat direction from the segment's centre to its button, so the button's 0.9
        // z offset gives +z when the segment is unturned.
        Vector3 outward = Vector3.ProjectOnPlane(segment.button.position - segment.transform.position, Vector3.up).normalized;
        // The marble starts 1.2 units outside the button, near the floor, so it strikes the button
        // and not the turret.
        body.position = new Vector3(segment.button.position.x, 0.2f, segment.button.position.z) + outward * 1.2f;
        body.velocity = -outward * 15;
        // Fifteen frames give the marble time to reach the button and the hit time to register.
        EngineHost.Frames(15);
    }

    [Fact]
    public void RammingFourSegmentsDefeatsTwyst()
    {
        Twyst twyst = Tower();
        EngineHost.Frames(2);
        twyst.Activate();
        EngineHost.Frames(70);
        Assert.True(twyst.bossMusic.sources[0].isPlaying);
        // A segment's sound pitch above 0.1 is taken as a sign that it is turning.
        Assert.Contains(twyst.segments, s => s.GetComponent<AudioSource>().pitch > 0.1f); //they turn
        EngineHost.Frames(130);
        Assert.True(marble.enabled);

        for (int i = 0; i < 4; i++)
        {
            // Save reads "False" until the fourth segment dies, even though the fifth is still
            // alive.
            Assert.Equal("False", twyst.Save());
            Ram(twyst.segments[i], body);
            Assert.True(twyst.segments[i].dead);
        }
        Assert.False(twyst.segments[4].dead);
        Assert.Equal("True", twyst.Save());
        Assert.False(marble.enabled);
        EngineHost.Frames(220);
        // Unity's == treats a destroyed object as null, so this shows the boss removed itself.
        Assert.True(twyst == null);
        Assert.Equal(8, Count<IonCell>());
        Assert.Equal(200, BossFlagSaving.GetBossIons());
        Assert.Equal(1, Count("Core(Clone)"));
        Assert.Equal("twyst", Object.FindObjectOfType<DummyEnemySaver>().identifier);
        NoErrors();
    }
}
