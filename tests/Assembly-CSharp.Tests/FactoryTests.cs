/*
 * Builds the Factory boss the way its prefab would hold it, then plays one fight through: it
 * rises, walks, is replaced on a marble respawn, and its death sequence ends on the title scene.
 * Factory wires up the bones, the battle music and the inactive death object. Outdoors builds the
 * yard inside EngineHost.Build. It registers a prefab made by that same Factory method next to the
 * placed copy, so the factory that appears after a respawn has the same parts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FactoryTests : BossTest
{
    //The Factory as its prefab holds it: the walking body, its battle music and, waiting inactive, its death with the ending
    private static void Factory(GameObject factory)
    {
        Sound(factory, 2);
        TheFactory boss = factory.AddComponent<TheFactory>();
        // This offset is given to Bone for each lower limb segment, and the head gets its
        // negation, so the head goes the other way along z.
        Vector3 down = new Vector3(0, 0, -2);
        boss.waist = Bone("Waist", factory.transform);
        boss.torso = Bone("Torso", boss.waist);
        boss.head = Bone("Head", boss.torso, -down);
        boss.lUArm = Bone("L Upper Arm", boss.torso, new Vector3(-2, 0, 2));
        boss.lForearm = Bone("L Forearm", boss.lUArm, down);
        boss.lHand = Bone("L Hand", boss.lForearm, down);
        boss.rUArm = Bone("R Upper Arm", boss.torso, new Vector3(2, 0, 2));
        boss.rForearm = Bone("R Forearm", boss.rUArm, down);
        boss.rHand = Bone("R Hand", boss.rForearm, down);
        boss.lThigh = Bone("L Thigh", boss.waist, Vector3.left);
        boss.lCalf = Bone("L Calf", boss.lThigh, down);
        boss.lFoot = Bone("L Foot", boss.lCalf, down);
        boss.rThigh = Bone("R Thigh", boss.waist, Vector3.right);
        boss.rCalf = Bone("R Calf", boss.rThigh, down);
        boss.rFoot = Bone("R Foot", boss.rCalf, down);

        GameObject death = Part("Death", factory.transform);
        Sound(death, 3);
        TheFactoryDeathAndFinalCutsceneManager ending = death.AddComponent<TheFactoryDeathAndFinalCutsceneManager>();
        ending.boss = boss;
        ending.src = Sound(Part("Battle Music", factory.transform), 10);
        ending.src.playOnAwake = true;
        ending.musicController = Part("Sky Music", factory.transform);
        // It starts inactive, and the ending is checked to switch it on.
        ending.musicController.SetActive(false);
        ending.finalMusic = Sound(Part("Final Music", factory.transform), 10);
        ending.cutscene = Part("Final Cutscene", factory.transform, new Vector3(0, 30, -30)).AddComponent<FinalCutscene>();
        ending.cutscene.length = 2;
        ending.cutscene.sceneAfter = new SceneReference("Assets/Scenes/" + Scenes.title + ".unity");
        // Death is deactivated only after all its fields are wired, and the test switches it on to
        // start the ending.
        death.SetActive(false);
    }

    public static FactoryOutdoorManager Outdoors()
    {
        FactoryOutdoorManager outdoors = null;
        // outdoors is assigned inside the Build callback and read after Build returns.
        EngineHost.Build(() =>
        {
            GameObject yard = Part("Factory Outdoors");
            outdoors = yard.AddComponent<FactoryOutdoorManager>();
            outdoors.factoryPrefab = EngineHost.Prefab("The Factory", Factory);
            GameObject factory = Part("The Factory", yard.transform, new Vector3(0, 0, 60));
            Factory(factory);
            outdoors.factory = factory.GetComponent<TheFactory>();
        });
        return outdoors;
    }

    [Fact]
    public void TheFactoryWalksAfterItRisesIsResetByARespawnAndItsDeathEndsTheGame()
    {
        FactoryOutdoorManager outdoors = Outdoors();
        TheFactory factory = outdoors.factory;
        factory.Activate();
        EngineHost.Frames(60);
        Assert.True(factory.waist.localPosition.z < -0.3f);
        EngineHost.Frames(450);
        Assert.True(factory.GetComponent<AudioSource>().isPlaying);
        // This is the camera's height range over ten frames. A range above 0.05 means the camera
        // moves while the factory walks.
        float low = float.MaxValue, high = float.MinValue;
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Frame();
            low = Mathf.Min(low, marble.camera.transform.position.y);
            high = Mathf.Max(high, marble.camera.transform.position.y);
        }
        Assert.True(high - low > 0.05f);
        Quaternion thigh = factory.lThigh.localRotation;
        EngineHost.Frames(540); //the first step begins once the right foot is planted
        Assert.NotEqual(thigh, factory.lThigh.localRotation);

        marble.Explode();
        EngineHost.Frames(100);
        // Unity's == reports a destroyed object as null, so this checks that the respawn removed
        // the old factory.
        Assert.True(factory == null);
        TheFactory fresh = outdoors.factory;
        Assert.Equal(new Vector3(0, 0, 60), fresh.transform.position);
        EngineHost.Frames(60);
        // The fresh factory's waist is still at zero 60 frames after the respawn, while the first
        // factory had sunk below -0.3 by then, so the fresh one has not risen.
        Assert.Equal(Vector3.zero, fresh.waist.localPosition);

        // The true argument includes inactive children, and Death is still inactive here.
        TheFactoryDeathAndFinalCutsceneManager ending = fresh.GetComponentInChildren<TheFactoryDeathAndFinalCutsceneManager>(true);
        Assert.True(ending.src.isPlaying);
        ending.gameObject.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(250, IonInventory.instance.GetScore());
        Assert.False(fresh.enabled);
        Assert.False(marble.enabled);
        Assert.False(OverlayCamera.gamePauseEnabled);
        EngineHost.Frames(70);
        Assert.False(ending.src.isPlaying);
        EngineHost.Frames(60);
        Assert.True(ending.musicController.activeSelf);
        Assert.False(marble.camera.hud.activeSelf);
        EngineHost.Frames(120);
        Assert.True(ending.finalMusic.isPlaying);
        // This is the Final Cutscene's local offset (0, 30, -30) added to the factory's position
        // (0, 0, 60).
        Assert.Equal(new Vector3(0, 30, 30), marble.camera.transform.position);
        NoErrors();
        EngineHost.Frames(120);
        Assert.Equal(Scenes.title, SceneManager.GetActiveScene().name);
    }
}
