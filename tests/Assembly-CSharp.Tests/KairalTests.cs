/*
 * Builds the belfry with Kairal, its top bells and floor plate, two big bells and the hammer, then
 * plays the fight. Blasting the big bells in the order of the code starts the battle. A hammer
 * swing timed to Kairal's path destroys it and leaves a ragdoll that breaks into its reward.
 * BlastAt moves the marble to a spot and presses left ctrl, with the blast module set in slot 1.
 */
using UnityEngine;
using Xunit;

public class KairalTests : BossTest
{
    //The belfry: Kairal circling its tower, the top bells with their floor plate, two big bells by the spawn and the hammer
    public static Kairal Belfry(out BelfryTopBellManager bells, out BelfryHammer hammer)
    {
        GameObject body = Part("Kairal", Part("Belfry").transform);
        Sound(body);
        Title(body, "Kairal");
        Kairal kairal = body.AddComponent<Kairal>();
        kairal.identifier = "kairal";
        kairal.wingL = Bone("Wing L", body.transform);
        kairal.wingR = Bone("Wing R", body.transform);
        kairal.drill = Bone("Drill", body.transform);
        kairal.button = Bone("Button", body.transform);
        kairal.cover = Bone("Cover", body.transform);
        kairal.cannonI = Bone("Cannon", body.transform);
        kairal.cannonS = Bone("Cannon Swivel", kairal.cannonI);
        kairal.cannonB = Bone("Cannon Barrel", kairal.cannonS);
        Sound(kairal.cannonB.gameObject);
        kairal.ringPrefab = EngineHost.Prefab("Ring", ring => ring.AddComponent<KairalRing>());
        kairal.startCutscene = Shot("Kairal Intro");
        kairal.deathCutscene = Shot("Kairal Death");
        kairal.music = Sound(Part("Kairal Music"), 30);
        kairal.goDownBlocker = Part("Go Down Blocker");
        kairal.goDownBlocker.SetActive(false);
        kairal.deathPrefab = EngineHost.Prefab("Kairal Ragdoll", ragdoll =>
        {
            ragdoll.AddComponent<Rigidbody>();
            ragdoll.AddComponent<SphereCollider>().radius = 2;
            Sound(ragdoll, 3);
            KairalRagdoll parts = ragdoll.AddComponent<KairalRagdoll>();
            parts.explosion = EngineHost.Prefab("Explosion");
            parts.ionCellPrefab = Bosses.Ion();
            parts.corePrefab = Bosses.Model("Core");
        });

        GameObject top = Part("Top Bells");
        Sound(top, 3);
        bells = top.AddComponent<BelfryTopBellManager>();
        // The bell symbols in order are bell 1, bell 2, bell 1, which is the order the test blasts
        // them.
        bells.code = "121";
        bells.kairal = kairal;
        bells.bells = new[] { Bone("Top Bell", top.transform) };
        GameObject plate = Part("Floor Plate", top.transform);
        // The plate is turned 90 degrees on z, and solving the code is checked to bring it back to
        // identity.
        plate.transform.localRotation = Quaternion.Euler(0, 0, 90);
        bells.fps = new[] { plate.AddComponent<BelfryFP>() };
        Bell(bells, "1", new Vector3(6, 1, 0));
        Bell(bells, "2", new Vector3(-8, 1, 8));

        GameObject swing = Part("Hammer");
        Sound(swing);
        hammer = swing.AddComponent<BelfryHammer>();
        hammer.kairal = kairal;
        return kairal;
    }

    private static void Bell(BelfryTopBellManager manager, string symbol, Vector3 position)
    {
        GameObject bell = Part("Big Bell " + symbol, null, position);
        Sound(bell, 2);
        BelfryBigBell big = bell.AddComponent<BelfryBigBell>();
        big.manager = manager;
        big.symbol = symbol;
    }

    private void BlastAt(Vector3 position)
    {
        // Velocity is zeroed so the marble is at rest at the spot before the blast.
        body.position = position;
        body.velocity = Vector3.zero;
        EngineHost.Frames(3);
        Press(2, "left ctrl");
        EngineHost.Frames(70);
    }

    [Fact]
    public void TheBellCodeBeginsTheBattleAndTheTimedHammerDropsKairalForItsReward()
    {
        Kairal kairal = Belfry(out BelfryTopBellManager bells, out BelfryHammer hammer);
        Object.FindObjectOfType<ModuleLists>().SetModule(1, ModuleLists.GetModuleFromName("blast").Value);
        AudioSource ding1 = GameObject.Find("Big Bell 1").GetComponent<AudioSource>();
        AudioSource ding2 = GameObject.Find("Big Bell 2").GetComponent<AudioSource>();

        BlastAt(new Vector3(0, 0.2f, 0));
        Assert.True(ding1.isPlaying);
        Assert.False(ding2.isPlaying);
        // (-4, 0.2, 6) is nearer Big Bell 2 at (-8, 1, 8) than Big Bell 1 at (6, 1, 0).
        BlastAt(new Vector3(-4, 0.2f, 6));
        Assert.True(ding2.isPlaying);
        // Two correct bells are not enough, because the blocker appears only after the third.
        Assert.False(kairal.goDownBlocker.activeSelf);
        BlastAt(new Vector3(0, 0.2f, 0));

        Assert.True(kairal.goDownBlocker.activeSelf);
        Assert.Equal("True", bells.Save());
        Assert.True(bells.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Kairal", Object.FindObjectOfType<LevelTitle>().levelName.text);
        EngineHost.Frames(120);
        Assert.True(kairal.music.isPlaying);
        Assert.Equal(Quaternion.identity, bells.fps[0].transform.localRotation);

        //Swung while Kairal is far from its head, the hammer misses
        hammer.StartTimer();
        EngineHost.Frames(200);
        Assert.True(kairal != null);

        Vector3 before = kairal.transform.position;
        EngineHost.Frame();
        // Kairal's movement over one frame, scaled by 12.5, predicts where it will be 12.5 frames
        // later if it keeps that motion. The hammer is then placed at an offset from that point
        // along the swing's rotated right and forward axes.
        Vector3 strikeAt = kairal.transform.position + (kairal.transform.position - before) * 12.5f;
        Quaternion down = Quaternion.Euler(-92.5f, 0, 90);
        hammer.transform.position = strikeAt + down * Vector3.right * 20 + down * Vector3.forward * 3;
        hammer.StartTimer();
        EngineHost.Frames(14);
        // The swing lands within these 14 frames.
        Assert.True(kairal == null);
        Assert.False(kairal.music.isPlaying);

        KairalRagdoll ragdoll = Object.FindObjectOfType<KairalRagdoll>();
        Assert.Equal("kairal", ragdoll.identifier);
        EngineHost.Frames(230);
        Assert.True(ragdoll.transform.position.y < 3);
        Assert.True(ragdoll.GetComponent<AudioSource>().isPlaying);
        // There are no cells while the ragdoll is intact. After it is destroyed, ten cells, 100
        // boss ions and one core appear.
        Assert.Equal(0, Count<IonCell>());
        EngineHost.Frames(80);
        Assert.True(ragdoll == null);
        Assert.Equal(10, Count<IonCell>());
        Assert.Equal(100, BossFlagSaving.GetBossIons());
        Assert.Equal(1, Count("Core(Clone)"));
        Assert.Equal("kairal", Object.FindObjectOfType<DummyEnemySaver>().identifier);
        NoErrors();
    }
}
