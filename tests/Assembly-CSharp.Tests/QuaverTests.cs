/*
 * Builds a small Quaver boss fight out of engine objects and checks it from start to finish. A
 * marble moved onto the track start begins the fight. Hitting all twenty cart-place buttons
 * reverses the boss, the music and the track. The boss's defeat leaves its rewards behind and
 * writes True under its identifier in the save file. The Bosses helpers build the HUD title and
 * the reward prefabs, count live objects, and run frames until a condition holds. The second test
 * calls Quaver.OnHitButton directly to see that a respawn restores the buttons.
 */
using System;
using System.IO;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

//What the boss fights share: the level's title on the HUD, and the prefabs of their rewards
internal static class Bosses
{
    /// <summary>
    /// Fills both of LevelTitle's UI fields and returns the name Text, which the first test reads
    /// for the boss's title.
    /// </summary>
    internal static Text Title()
    {
        LevelTitle title = new GameObject("Level Title").AddComponent<LevelTitle>();
        title.levelLogo = new GameObject("Logo").AddComponent<Image>();
        title.levelName = new GameObject("Name").AddComponent<Text>();
        return title.levelName;
    }

    internal static GameObject Ion()
    {
        return EngineHost.Prefab("Ion", prefab =>
        {
            // The ion prefab keeps its parts on a child Cell: a trigger sphere, an audio source, a
            // renderer and an IonCell whose particlePrefab is a Sparkle prefab.
            GameObject cell = new GameObject("Cell");
            cell.transform.SetParent(prefab.transform, false);
            cell.AddComponent<AudioSource>();
            cell.AddComponent<SphereCollider>().isTrigger = true;
            cell.AddComponent<MeshRenderer>();
            cell.AddComponent<IonCell>().particlePrefab = EngineHost.Prefab("Sparkle");
        });
    }

    //Holding something to fly with (FlyToPoint moves toward its first child)
    internal static GameObject Model(string name)
    {
        return EngineHost.Prefab(name, prefab => new GameObject("Model").transform.SetParent(prefab.transform, false));
    }

    /// <summary>
    /// Counts the loaded objects of type T that pass the filter; a filter that always returns true
    /// counts all of them.
    /// </summary>
    internal static int Count<T>(Predicate<T> which) where T : UnityEngine.Object
    {
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType<T>(), which).Length;
    }

    internal static void Until(Func<bool> done, int frames)
    {
        // Runs at most the given number of frames and stops early once done holds. done is checked
        // again after the loop, so a condition first met on the last frame still passes, and a
        // timeout fails with the frame count in its message.
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineHost.Frame();
        }
        Assert.True(done(), "not reached in " + frames + " frames");
    }
}

public class QuaverTests : LevelTest
{
    [Fact]
    public void TheFightBeginsFromItsTriggerTheButtonsTurnItAndItsDefeatPaysOnceAndIsSaved()
    {
        Text title = Bosses.Title();
        // The boss track runs along z from 5 to 405 at the same height as the marble's start.
        SplineComputer track = MinecartTests.Track(new Vector3(0, -1.3f, 5), new Vector3(0, -1.3f, 405));
        BossMinecartTrack bmt = track.gameObject.AddComponent<BossMinecartTrack>();
        Minecart cart = MinecartTests.Cart(track);
        // A separate short track links to a boss cutscene; defeating the boss must clear that
        // link.
        MinecartTrackContinuity toBoss = MinecartTests.Track(Vector3.zero, Vector3.one).gameObject.AddComponent<MinecartTrackContinuity>();
        toBoss.nextCutsceneStart = new GameObject("Boss Cutscene").AddComponent<Cutscene>();

        GameObject quaverObject = new GameObject("Quaver");
        quaverObject.AddComponent<AudioSource>();
        quaverObject.AddComponent<DelayShowTitle>().title = "Quaver";
        Quaver quaver = quaverObject.AddComponent<Quaver>();
        quaver.identifier = "quaver";
        quaver.minecart = cart;
        quaver.bmt = bmt;
        quaver.toRemoveCutscene = toBoss;
        quaver.eye = new GameObject("Eye").transform;
        quaver.eye.SetParent(quaverObject.transform, false);
        quaver.bulletPrefab = EngineHost.Prefab("Bullet", prefab =>
            prefab.AddComponent<QuaverBullet>().crystalBall = EngineHost.Prefab("Crystal Ball", ball => ball.AddComponent<CrystalBall>()));
        quaver.explosionPrefab = EngineHost.Prefab("Explosion");
        quaver.ionCellPrefab = Bosses.Ion();
        quaver.corePrefab = Bosses.Model("Core");
        quaver.cartPlaces = new GameObject("Cart Places").transform;
        Material off = LevelScene.Blank("Off"), on = LevelScene.Blank("On");
        for (int i = 0; i < 20; i++)
        {
            // Twenty buttons, eight units apart from z=30 (i=0) to z=182 (i=19), each with the on
            // material in its second slot; once the cart places are hidden, every slot must hold
            // off.
            GameObject buttonObject = MinecartTests.Box("Button", new Vector3(0, 0.2f, 30 + 8 * i), new Vector3(2, 1, 1));
            buttonObject.transform.SetParent(quaver.cartPlaces, true);
            buttonObject.AddComponent<MeshRenderer>().materials = new[] { LevelScene.Blank("Frame"), on };
            buttonObject.AddComponent<AudioSource>();
            QuaverButton button = buttonObject.AddComponent<QuaverButton>();
            button.offMaterial = off;
            button.onMaterial = on;
            button.quaver = quaver;
        }
        MinecartTests.Box("Boss Tracks", new Vector3(0, 0.2f, 12), new Vector3(4, 2, 2)).AddComponent<ReenterBossTracksTrigger>().quaver = quaver;
        GameObject musicObject = new GameObject("Music");
        AudioSource music = musicObject.AddComponent<AudioSource>();
        music.clip = LevelScene.Clip("quaver", 90);
        musicObject.AddComponent<QuaverMusic>().quaver = quaver;
        // Before the marble is moved, 130 frames must pass without the music starting.
        EngineHost.Frames(130);
        Assert.False(music.isPlaying);

        // Placing the marble body at the track start begins the fight; 60 frames later the begin
        // flag, the title and the music are checked.
        body.position = new Vector3(0, 0.2f, 5);
        EngineHost.Frames(60);
        Assert.True(quaver.HasBegun());
        Assert.Equal("Quaver", title.text);
        Assert.True(music.isPlaying);
        EngineHost.Frames(240);
        Assert.True(cart.HasMarble());
        Assert.True(quaver.GetSpeed() > 0.5f);
        // The music pitch must equal the boss speed exactly, not just follow its sign.
        Assert.Equal(quaver.GetSpeed(), music.pitch);

        // The cart places are hidden once every button has been hit, and 400 frames are allowed
        // for that. By then at least one crystal ball from the bullets exists.
        Bosses.Until(() => !quaver.cartPlaces.gameObject.activeSelf, 400);
        Assert.True(Bosses.Count<CrystalBall>(ball => true) > 0);
        Assert.All(quaver.cartPlaces.GetComponentsInChildren<Renderer>(true), r => Assert.Same(off, r.sharedMaterials[1]));
        // The cart's position is kept here, so the reversal shows up as a smaller percentage 150
        // frames later.
        double turnedAt = cart.GetPercentage();
        EngineHost.Frames(150);
        Assert.True(quaver.GetSpeed() < 0 && music.pitch < 0 && bmt.constantSpeed < 0);
        Assert.True(cart.GetPercentage() < turnedAt);

        // A destroyed Quaver compares equal to null through Unity's overloaded ==, so this waits
        // up to 600 frames for the defeat.
        Bosses.Until(() => quaver == null, 600);
        Assert.Equal(6, Bosses.Count<IonCell>(cell => cell.notInSaveFile));
        Assert.Single(GameObject.FindObjectsOfType<FlyToPoint>(), fly => fly.name == "Core(Clone)");
        Assert.Null(toBoss.nextCutsceneStart);
        Assert.Equal(150, BossFlagSaving.GetBossIons());
        Assert.Empty(EngineHost.log.FindAll(l => l.StartsWith("exception")));

        // Starting the first level again must keep the 150 boss ions, and the save file must hold
        // True on the line after the quaver identifier.
        EngineHost.StartScene(Scenes.firstLevel);
        Assert.Equal(150, BossFlagSaving.GetBossIons());
        string[] lines = File.ReadAllLines(SaveFile());
        Assert.Equal("True", lines[Array.IndexOf(lines, "=> quaver") + 1]);
    }

    [Fact]
    public void ARespawnAfterEveryButtonWasHitBringsTheButtonsBack()
    {
        // A bare Quaver with only its track and cart places; two frames let it start before its
        // button handler is called.
        Quaver quaver = new GameObject("Quaver").AddComponent<Quaver>();
        quaver.bmt = new GameObject("Boss Track").AddComponent<BossMinecartTrack>();
        quaver.cartPlaces = new GameObject("Cart Places").transform;
        EngineHost.Frames(2);
        for (int i = 0; i < 20; i++)
        {
            quaver.OnHitButton();
        }
        Assert.False(quaver.cartPlaces.gameObject.activeSelf);
        // After twenty hits hide the cart places, a respawn shows them again, and a single hit
        // right after the respawn is not enough to hide them.
        marble.Respawn();
        Assert.True(quaver.cartPlaces.gameObject.activeSelf);
        quaver.OnHitButton();
        Assert.True(quaver.cartPlaces.gameObject.activeSelf);
    }
}
