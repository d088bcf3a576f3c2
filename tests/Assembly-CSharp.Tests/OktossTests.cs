/*
 * Builds an Oktoss boss out of bare GameObjects inside an 80-unit sphere round the origin and runs
 * it through a whole fight. Two narrower checks follow: the CubeInterpolation tilt curve, and a
 * second death once the reward is already saved. Arena moves the level's floor, spawn point and
 * marble to the sphere's bottom and wires every part the boss reads. Run advances frames until a
 * wanted state appears and records each state it passes in seen, so the fight test can later
 * confirm that every attack showed up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Oktoss.OktossState;

public class OktossTests : LevelTest
{
    /// <summary>
    /// The sphere radius, shared by Arena, the boss and the positions used in the tests.
    /// </summary>
    private const float R = 80;
    /// <summary>
    /// Filled by Run across a whole test, so the final check can ask which states were reached at
    /// any point.
    /// </summary>
    private readonly HashSet<State> seen = new HashSet<State>();

    /// <summary>
    /// Parenting with worldPositionStays false makes localPosition relative to the parent.
    /// </summary>
    private static GameObject Part(Transform parent, string name, Vector3 localPosition)
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent, false);
        part.transform.localPosition = localPosition;
        return part;
    }

    //Oktoss walks inside a sphere round the origin: the level's floor and spawn point go to its bottom
    private Oktoss Arena()
    {
        GameObject.Find("Floor").transform.position = new Vector3(0, -R - 0.5f, 0);
        GameObject.Find("Spawn Point").transform.position = new Vector3(0, -R + 0.3f, 0);
        body.position = new Vector3(0, -R + 0.2f, 0);

        GameObject root = new GameObject("Oktoss");
        root.AddComponent<AudioSource>();
        Oktoss oktoss = root.AddComponent<Oktoss>();
        oktoss.identifier = "oktoss";
        oktoss.sphereRadius = R;
        // The body stands 4 units above the sphere's bottom and 30 units ahead of the marble's
        // start.
        oktoss.body = Part(root.transform, "Body", new Vector3(0, -R + 4, 30)).transform;
        oktoss.body.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        oktoss.body.gameObject.AddComponent<AudioSource>();
        oktoss.body.gameObject.AddComponent<OktossButtonManager>();
        oktoss.upperLegs = new Transform[8];
        oktoss.lowerLegs = new Transform[8];
        // Eight leg pairs, each part with a kinematic body; every lower leg also gets its own
        // AudioSource.
        for (int i = 0; i < 8; i++)
        {
            oktoss.upperLegs[i] = Part(root.transform, "Upper Leg", Vector3.zero).transform;
            oktoss.upperLegs[i].gameObject.AddComponent<Rigidbody>().isKinematic = true;
            oktoss.lowerLegs[i] = Part(root.transform, "Lower Leg", Vector3.zero).transform;
            oktoss.lowerLegs[i].gameObject.AddComponent<Rigidbody>().isKinematic = true;
            oktoss.lowerLegs[i].gameObject.AddComponent<AudioSource>();
        }
        oktoss.leftPincer = Part(oktoss.body, "Left Pincer", new Vector3(-1, 0, 3)).transform;
        oktoss.leftPincer.localRotation = Quaternion.Euler(0, 0, 60);
        oktoss.leftPincer.gameObject.AddComponent<AudioSource>();
        oktoss.rightPincer = Part(oktoss.body, "Right Pincer", new Vector3(1, 0, 3)).transform;
        oktoss.rightPincer.localRotation = Quaternion.Euler(0, 180, 60);
        oktoss.rightPincer.gameObject.AddComponent<AudioSource>();
        GameObject mount = Part(oktoss.body, "Laser Mount", new Vector3(0, 1, 4));
        mount.transform.localRotation = Quaternion.Euler(90, 0, 0);
        oktoss.laser = Part(mount.transform, "Laser", Vector3.zero).transform;
        oktoss.laser.gameObject.AddComponent<AudioSource>();
        GameObject beam = Part(oktoss.laser, "Beam", Vector3.zero);
        oktoss.laserRenderer = beam.AddComponent<MeshRenderer>();
        beam.AddComponent<AudioSource>();
        beam.AddComponent<OktossLaser>();
        oktoss.yellow = LevelScene.Blank("Yellow");
        oktoss.red = LevelScene.Blank("Red");
        oktoss.alarmSource = root.GetComponent<AudioSource>();
        oktoss.topLight = Part(oktoss.body, "Top Light", Vector3.up).AddComponent<Light>();
        oktoss.frontLight = Part(oktoss.body, "Front Light", Vector3.forward).AddComponent<Light>();
        oktoss.frontLight.gameObject.AddComponent<AudioSource>();
        // Bullets are built without gravity.
        oktoss.bulletPrefab = EngineHost.Prefab("Bullet", prefab => prefab.AddComponent<Rigidbody>().useGravity = false);
        oktoss.levels = new Oktoss.OktossLevel[3];
        for (int i = 0; i < 3; i++)
        {
            //Each set of buttons sits on its back, pushed out along the body's up
            GameObject level = Part(oktoss.body, "Level " + i, new Vector3(0, 2.5f, 2 - 2 * i));
            level.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            GameObject button = Part(level.transform, "Button", Vector3.zero);
            button.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 0.5f);
            button.AddComponent<AudioSource>();
            oktoss.levels[i] = new Oktoss.OktossLevel { level = level, buttons = new[] { button.AddComponent<OktossButton>() } };
            // Each set starts hidden. The fight test expects set i to be active once throwing
            // begins in round i.
            level.SetActive(false);
        }
        oktoss.dieClip = LevelScene.Clip("die", 1);
        oktoss.explosion = EngineHost.Prefab("Explosion");
        oktoss.ionPrefab = Bosses.Ion();
        oktoss.pcPrefab = EngineHost.Prefab("Power Core");
        oktoss.dcMarker = new GameObject("Death Camera").transform;
        oktoss.deathCutscene = oktoss.dcMarker.gameObject.AddComponent<Cutscene>();
        return oktoss;
    }

    /// <summary>
    /// Each polled frame adds the current state to seen, until the state matches or the frame limit
    /// is used up.
    /// </summary>
    private void Run(Oktoss oktoss, State state, int frames)
    {
        Bosses.Until(() =>
        {
            seen.Add(oktoss.GetState());
            return oktoss.GetState() == state;
        }, frames);
    }

    [Fact]
    public void ItWakesFromItsTriggerAttacksAndItsThreeButtonSetsBringItToItsDeathAndReward()
    {
        Text title = Bosses.Title();
        Oktoss oktoss = Arena();
        // The trigger box sits at z -6 near the sphere's bottom; moving the marble into it starts
        // the intro.
        GameObject triggerObject = MinecartTests.Box("Oktoss Trigger", new Vector3(0, -R + 1, -6), new Vector3(4, 4, 4));
        triggerObject.AddComponent<DelayShowTitle>().title = "Oktoss";
        OktossTrigger trigger = triggerObject.AddComponent<OktossTrigger>();
        trigger.oktoss = oktoss;
        trigger.cutscene = Part(oktoss.body, "Intro Camera", new Vector3(0, 5, 20)).AddComponent<Cutscene>();
        trigger.cutscene.length = 1;
        GameObject musicObject = new GameObject("Music");
        trigger.oktossMusic = musicObject.AddComponent<AudioSource>();
        trigger.oktossMusic.clip = LevelScene.Clip("oktoss", 120);
        musicObject.AddComponent<OktossMusic>().oktoss = oktoss;
        EngineHost.Frames(20);
        Assert.Equal(State.IDLE, oktoss.GetState());

        // Two frames after entering, the boss is in INTRO, the marble is disabled and the title
        // shows "Oktoss".
        body.position = new Vector3(0, -R + 0.2f, -6);
        EngineHost.Frames(2);
        Assert.Equal(State.INTRO, oktoss.GetState());
        Assert.False(marble.enabled);
        Assert.Equal("Oktoss", title.text);
        Run(oktoss, State.CHASING, 250);
        Assert.True(oktoss.topLight.enabled && oktoss.frontLight.enabled && trigger.oktossMusic.isPlaying);
        Assert.True(marble.enabled);

        for (int level = 0; level < 3; level++)
        {
            // Each round runs throw, then tilt, which must launch the marble along the body's up
            // at more than 20, then a press on that round's button.
            Run(oktoss, State.THROWING, 3600);
            Assert.True(oktoss.levels[level].level.activeSelf);
            Run(oktoss, State.TILTING, 150);
            Assert.True(Vector3.Dot(body.velocity, oktoss.body.up) > 20);
            EngineHost.Frames(60);
            Assert.Equal(State.TILTING, oktoss.GetState());
            // While tilting, the music's sample position divided by the constant must fall between
            // 27 and 36; only that range is asserted.
            Assert.InRange(trigger.oktossMusic.timeSamples / 81415.38f, 27, 36);

            OktossButton button = oktoss.levels[level].buttons[0];
            // The marble starts half a unit above the button, moving into it at 2 units per second
            // along -up. That must press the button and start TILTBACK within 30 frames.
            body.position = button.transform.position + oktoss.body.up * 0.5f;
            body.velocity = -2 * oktoss.body.up;
            Run(oktoss, State.TILTBACK, 30);
            Assert.True(button.IsPressed());
            // The marble goes back to the sphere's bottom so the next phase starts from the same
            // place.
            body.position = new Vector3(0, -R + 0.2f, 0);
            body.velocity = Vector3.zero;
            EngineHost.Frames(2);
            if (level < 2)
            {
                Assert.Equal(State.LASERING, oktoss.GetState());
                Run(oktoss, State.SHOOTING, 660);
                EngineHost.Frames(300);
                // Bullets from earlier rounds remain, so the count grows by 5 each round: 5 after
                // the first round, 10 after the second.
                Assert.Equal(5 * (level + 1), Bosses.Count<Rigidbody>(b => b.name == "Bullet(Clone)"));
            }
        }
        // The third button leads straight to DYING, with no laser or shooting round.
        Assert.Equal(State.DYING, oktoss.GetState());
        // Superset requires seen to contain all seven of these states.
        Assert.Superset(new HashSet<State> { State.CHASING, State.BITING, State.THROWING,
            State.TILTING, State.TILTBACK, State.LASERING, State.SHOOTING }, seen);
        Assert.True(marble.respawnCount > 0);
        EngineHost.Frames(2);
        Assert.False(trigger.oktossMusic.isPlaying);
        // Within 320 frames the boss object is destroyed. The first-time reward then shows up: six
        // ion cells marked notInSaveFile, a power core, and 150 boss ions saved.
        Bosses.Until(() => oktoss == null, 320);
        Assert.Equal(6, Bosses.Count<IonCell>(cell => cell.notInSaveFile));
        Assert.NotNull(GameObject.Find("Power Core(Clone)"));
        Assert.Equal(150, BossFlagSaving.GetBossIons());
        Assert.Empty(EngineHost.log.FindAll(l => l.StartsWith("exception")));
    }

    [Fact]
    public void TheThrowTiltFollowsItsCurveKeysAndIsHeldOutsideThem()
    {
        // Each key holds time, value and slope in x, y and z.
        Vector3[] keys = { new Vector3(0, 9, 0), new Vector3(1, 0, 0), new Vector3(1.4f, 0, -150), new Vector3(1.8f, 0, 0), new Vector3(2, 0, 0) };
        // Before the first key and after the last, the curve holds that key's value.
        Assert.Equal(9f, CubeInterpolation.Curve(keys, -1));
        Assert.Equal(9f, CubeInterpolation.Curve(keys, 0), 4);
        // With zero slopes at both ends, the midpoint between 9 and 0 is the plain average, 4.5.
        Assert.Equal(4.5f, CubeInterpolation.Curve(keys, 0.5f), 3);
        Assert.Equal(0f, CubeInterpolation.Curve(keys, 1), 4);
        Assert.Equal(0f, CubeInterpolation.Curve(keys, 1.4f), 3);
        // A central difference across 1.4 must show the -150 slope stored in that key.
        Assert.InRange((CubeInterpolation.Curve(keys, 1.401f) - CubeInterpolation.Curve(keys, 1.399f)) / 0.002f, -151f, -149f);
        // 1.2 is the midpoint of the 0.4-long span from 1 to 1.4, whose end slope is -150. 0.5³ -
        // 0.5² = -0.125, times 0.4, times -150 gives 7.5. At 1.6 the start slope gives 0.125 × 0.4
        // × -150 = -7.5.
        Assert.Equal(7.5f, CubeInterpolation.Curve(keys, 1.2f), 3);
        Assert.Equal(-7.5f, CubeInterpolation.Curve(keys, 1.6f), 3);
        Assert.Equal(0f, CubeInterpolation.Curve(keys, 3));
    }

    [Fact]
    public void ABeatenOktossDiesAgainWithoutASecondReward()
    {
        // With 150 ions already saved, dying must produce no ion cells and leave the saved count
        // at 150, while one power core and one explosion still appear.
        BossFlagSaving.SetBossIons(150);
        Oktoss oktoss = Arena();
        EngineHost.Frames(2);
        Time.fixedDeltaTime = 0.001f; //several physics steps each frame
        oktoss.SetState(State.DYING);
        Bosses.Until(() => oktoss == null, 320);
        Assert.Equal(0, Bosses.Count<IonCell>(cell => true));
        Assert.Equal(1, Bosses.Count<Transform>(t => t.name == "Power Core(Clone)"));
        Assert.Equal(1, Bosses.Count<Transform>(t => t.name == "Explosion(Clone)"));
        Assert.Equal(150, BossFlagSaving.GetBossIons());
    }
}
