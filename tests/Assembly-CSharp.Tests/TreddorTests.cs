/*
 * Builds the treadmill boss room from parts and plays the fight by calling TreddorControl's Notify
 * methods directly. Room wires the music, sounds, cutscenes, doors, eight lock renderers, the
 * treadmill and the claw's nested tracks, and returns the controller. The test starts the fight
 * and waits for the claw to carry the marble back. It then counts door hits, skipping those that
 * land while the claw is busy. Music pitch rises with each hit until the last one stops the music
 * and opens the right door.
 */
using UnityEngine;
using Xunit;

public class TreddorTests : BossTest
{
    //The treadmill room: the treadmill ahead of the spawn, the claw on its tracks over it, the door with its locks
    public static TreddorControl Room()
    {
        GameObject room = Part("Treddor");
        Title(room, "Treddor");
        TreddorControl treddor = room.AddComponent<TreddorControl>();
        treddor.music = Sound(Part("Treddor Music", room.transform), 30);
        treddor.slamSource = Sound(Part("Slam", room.transform));
        treddor.knockSource = Sound(Part("Knock", room.transform));
        treddor.openSource = Sound(Part("Open", room.transform), 3);
        treddor.startScene = Shot("Treddor Intro");
        treddor.endScene = Shot("Treddor Beaten");
        treddor.leftDoor = Bone("Left Door", room.transform);
        treddor.rightDoor = Bone("Right Door", room.transform);
        treddor.green = LevelScene.Blank("Green");
        treddor.black = LevelScene.Blank("Black");
        Renderer[] locks = new Renderer[8];
        for (int i = 0; i < locks.Length; i++)
        {
            locks[i] = Part("Lock " + i, room.transform).AddComponent<MeshRenderer>();
            // Every lock starts green, and AssertHp expects locks to turn black as hit points
            // fall.
            locks[i].material = treddor.green;
        }
        treddor.lock1L = locks[0]; treddor.lock1R = locks[1]; treddor.lock2L = locks[2]; treddor.lock2R = locks[3];
        treddor.lock3L = locks[4]; treddor.lock3R = locks[5]; treddor.lock4L = locks[6]; treddor.lock4R = locks[7];

        GameObject mill = Part("Treadmill", room.transform, new Vector3(0, -3, 0));
        Sound(mill);
        TreddorTreadmill treads = treddor.treadmill = mill.AddComponent<TreddorTreadmill>();
        treads.music = treddor.music;
        treads.treadPrefab = EngineHost.Prefab("Tread", tread => tread.AddComponent<Rigidbody>().isKinematic = true);
        treads.blockPrefab = EngineHost.Prefab("Block");

        GameObject arm = Part("Robo Arm", room.transform);
        TreddorRoboArm claw = treddor.roboArm = arm.AddComponent<TreddorRoboArm>();
        claw.servoSource = Sound(arm);
        claw.clampSource = Sound(Part("Clamp", arm.transform));
        claw.xTrack = Bone("X Track", arm.transform);
        claw.xTrack.localRotation = Quaternion.Euler(-90, 0, 0);
        // The tracks nest from x to y to z, and the claw base and both claw arms hang off the z
        // track.
        claw.yTrack = Bone("Y Track", claw.xTrack);
        claw.zTrack = Bone("Z Track", claw.yTrack);
        claw.clawBase = Bone("Claw", claw.zTrack);
        claw.clawArm1 = Bone("Claw Arm 1", claw.clawBase);
        claw.clawArm2 = Bone("Claw Arm 2", claw.clawBase);
        return treddor;
    }

    /// <summary>
    /// Checks one lock from each pair: lock1R is green only at hp 4 or more, lock2L at 3 or more,
    /// lock3R at 2 or more, and lock4L at 1 or more. For example, at hp 2 the first two checked
    /// locks are black.
    /// </summary>
    private static void AssertHp(TreddorControl treddor, int hp)
    {
        Assert.Equal(hp >= 4 ? treddor.green : treddor.black, treddor.lock1R.material);
        Assert.Equal(hp >= 3 ? treddor.green : treddor.black, treddor.lock2L.material);
        Assert.Equal(hp >= 2 ? treddor.green : treddor.black, treddor.lock3R.material);
        Assert.Equal(hp >= 1 ? treddor.green : treddor.black, treddor.lock4L.material);
    }

    [Fact]
    public void DoorHitsTakeTreddorFromFiveToNoneSpeedingTheTreadmillWhileTheClawCarriesTheMarbleBack()
    {
        TreddorControl treddor = Room();
        EngineHost.Frames(2);
        Assert.Equal(74, Count("Tread(Clone)"));

        // Starting the fight plays the music. Within 110 frames the marble is disabled, and 160
        // frames later it is within 0.3 of (0, 3.8, -13) with the right door closed.
        treddor.NotifyEndTrigger();
        Assert.True(treddor.music.isPlaying);
        EngineHost.Frames(110);
        Assert.False(marble.enabled);
        EngineHost.Frames(160);
        Assert.True((marble.transform.position - new Vector3(0, 3.8f, -13)).magnitude < 0.3f);
        Assert.Equal(Vector3.zero, treddor.rightDoor.localPosition);
        EngineHost.Frames(30);
        Assert.True(marble.enabled);
        Assert.True(treddor.roboArm.IsIdle());
        EngineHost.Frames(60);
        Assert.Equal(1f, treddor.music.pitch);

        Assert.Equal(0, Count("Block(Clone)"));
        // Each counted hit lowers hp by one, and after 340 frames the pitch is 5 - hp. That makes
        // it 2 at hp 3, 3 at hp 2 and 4 at hp 1, starting from 1 before any hit.
        for (int hp = 3; hp > 0; hp--)
        {
            treddor.NotifyHitDoor();
            AssertHp(treddor, hp);
            treddor.NotifyHitDoor(); //the claw is still busy: this one does not count
            AssertHp(treddor, hp);
            EngineHost.Frames(340);
            Assert.Equal(5 - hp, treddor.music.pitch);
            if (hp == 3)
            {
                EngineHost.Frames(60);
                // Blocks appear on the treadmill only after the first counted hit.
                Assert.True(Count("Block(Clone)") > 0);
            }
        }
        treddor.NotifyHitDoor();
        AssertHp(treddor, 0);
        EngineHost.Frames(150);
        Assert.Equal(0f, treddor.music.pitch);
        Assert.False(treddor.music.isPlaying);
        Assert.True(treddor.openSource.isPlaying);
        // After the last hit the right door slides to local x -5.8, and Save reports the fight as
        // beaten with "True".
        Assert.Equal(new Vector3(-5.8f, 0, 0), treddor.rightDoor.localPosition);
        Assert.Equal("True", treddor.Save());
        NoErrors();
    }
}
