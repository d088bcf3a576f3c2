/*
 * Tests the Cybur boss fight on a rig built by hand: 27 cubies, prefabs for puzzle tiles, guns,
 * laser blocks, debris, ions and a power core, and a death cutscene. The main test presses the
 * button, then waits through each attack turn for the nine-tile lights-out puzzle. Solution finds
 * a winning set of presses by brute force, and the marble drops onto each of those tiles. After
 * three solved puzzles the test checks the cutscene, the destruction and the reward. A second test
 * checks that a laser block fires only when turned toward the marble.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CyburTests : LevelTest
{
    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private static Cybur Build()
    {
        GameObject root = new GameObject("Cybur");
        root.transform.position = new Vector3(0, 3, 25);
        Cybur cybur = root.AddComponent<Cybur>();
        root.AddComponent<FPTManager>();
        cybur.identifier = "cybur";
        cybur.humSource = root.AddComponent<AudioSource>();
        cybur.oneShotSource = root.AddComponent<AudioSource>();
        cybur.turnClip = cybur.hitClip = cybur.dieClip = cybur.tockClip = LevelScene.Clip("clack", 0.2f);
        cybur.core = Child(root.transform, "Core").AddComponent<MeshRenderer>();
        cybur.core.sharedMaterial = LevelScene.Blank("Core");
        cybur.light1 = Child(root.transform, "Light 1").AddComponent<Light>();
        cybur.light2 = Child(root.transform, "Light 2").AddComponent<Light>();
        //27 cubies turning round the centre, each with its block on the 5 m grid
        cybur.cubies = new Transform[27];
        for (int i = 0; i < 27; i++)
        {
            cybur.cubies[i] = Child(root.transform, "Cubie " + i).transform;
            GameObject block = Child(cybur.cubies[i], "Block");
            // The index gives grid coordinates: x from i/3 % 3, y from i/9 % 3 and z from i % 3,
            // each shifted to -1..1 and scaled by 5. For example, i = 14 gives (0, 0, 5) and i =
            // 13 the centre.
            block.transform.localPosition = 5f * new Vector3(i / 3 % 3 - 1, i / 9 % 3 - 1, i % 3 - 1);
            // Blocks of size 4 on a 5 m grid leave a 1 m gap between neighbours.
            block.AddComponent<BoxCollider>().size = Vector3.one * 4;
            block.AddComponent<MeshRenderer>();
        }
        Material off = LevelScene.Blank("Tile Off"), on = LevelScene.Blank("Tile On");
        cybur.tilePrefab = EngineHost.Prefab("Tile", prefab =>
        {
            prefab.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
            prefab.AddComponent<MeshRenderer>();
            ForestPuzzleTile tile = prefab.AddComponent<ForestPuzzleTile>();
            tile.offMaterial = off;
            tile.onMaterial = on;
        });
        cybur.gunPrefab = EngineHost.Prefab("Gun");
        cybur.blockPrefab = EngineHost.Prefab("Laser Block", prefab =>
            prefab.AddComponent<CyburSpawnCube>().laser = Child(prefab.transform, "Beam").AddComponent<MeshRenderer>());
        cybur.blockPPrefab = EngineHost.Prefab("Debris", prefab =>
        {
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<ShrinkDestroy>();
        });
        cybur.ionPrefab = Bosses.Ion();
        cybur.pcPrefab = EngineHost.Prefab("Power Core");
        cybur.explosionPrefab = EngineHost.Prefab("Explosion");
        cybur.cutscene = Child(root.transform, "Death Camera").AddComponent<Cutscene>();
        cybur.cutscene.length = 2;
        return cybur;
    }

    //The presses that turn every light off, found among all 512 sets of presses
    private static List<ForestPuzzleTile> Solution(ForestPuzzleTile[] tiles)
    {
        List<ForestPuzzleTile> all = new List<ForestPuzzleTile>(tiles);
        // Each of the 512 masks is one subset of the nine tiles; bit k set means tile k is
        // pressed.
        for (int mask = 0; mask < 512; mask++)
        {
            // Each mask starts again from the tiles' current lit states.
            bool[] lit = System.Array.ConvertAll(tiles, t => t.switched);
            List<ForestPuzzleTile> presses = all.FindAll(t => (mask >> all.IndexOf(t) & 1) != 0);
            foreach (ForestPuzzleTile press in presses)
            {
                // A press flips its own tile and each adjacent tile. Flips commute, so the order
                // of presses does not matter.
                lit[all.IndexOf(press)] ^= true;
                press.adjacent.ForEach(t => lit[all.IndexOf(t)] ^= true);
            }
            if (!System.Array.Exists(lit, l => l))
            {
                return presses;
            }
        }
        return null;
    }

    [Fact]
    public void TheButtonStartsTheFightAndSolvingThreeLightsOutTurnsBreaksCybur()
    {
        Cybur cybur = Build();
        GameObject musicObject = new GameObject("Music");
        AudioSource music = musicObject.AddComponent<AudioSource>();
        music.clip = LevelScene.Clip("forest", 120);
        CyburMusicStuff musicStuff = musicObject.AddComponent<CyburMusicStuff>();
        ForestButton button = MinecartTests.Box("Forest Button", new Vector3(0, 0.5f, 5), Vector3.one * 2).AddComponent<ForestButton>();
        button.callback.AddListener(cybur.BeginBattle);
        button.callback.AddListener(musicStuff.GlobalFadeIn);
        cybur.cyburButton = button;
        EngineHost.Frames(10);
        // Before the button is pressed the boss stays at height 3.
        Assert.Equal(3f, cybur.transform.position.y, 3);

        // Dropping the marble on the button starts the battle and the music; within 240 frames the
        // boss rises above 8.
        body.position = new Vector3(0, 0.2f, 5);
        EngineHost.Frames(240);
        Assert.True(cybur.transform.position.y > 8f);
        Assert.True(music.isPlaying);
        Quaternion[] before = System.Array.ConvertAll(cybur.cubies, c => c.localRotation);
        EngineHost.Frames(60);
        // Within the next 60 frames at least one cubie turns by more than a degree.
        Assert.Contains(cybur.cubies, c => Quaternion.Angle(c.localRotation, before[System.Array.IndexOf(cybur.cubies, c)]) > 1);

        for (int health = 3; health > 0; health--)
        {
            //Each puzzle comes after at least one attack turn: guns or laser blocks
            bool attacked = false;
            // attacked is ORed in on each poll, so guns or laser blocks seen at any point still
            // count even if they are gone once all nine tiles exist. The wait is up to 2400
            // frames.
            Bosses.Until(() => (attacked |= Bosses.Count<Transform>(t => t.name == "Gun(Clone)" || t.name == "Laser Block(Clone)") > 0)
                && Bosses.Count<ForestPuzzleTile>(t => true) == 9, 2400);
            Assert.True(attacked);
            EngineHost.Frames(40);
            // Forty frames after the tiles appear, at least one is lit, so the puzzle has
            // something to solve.
            Assert.True(Bosses.Count<ForestPuzzleTile>(t => t.switched) > 0);
            foreach (ForestPuzzleTile tile in Solution(Object.FindObjectsOfType<ForestPuzzleTile>()))
            {
                // Each press drops the marble onto the tile from 0.75 above at speed 8, then moves
                // it away and stops it, so each tile is hit once.
                body.position = tile.transform.position + tile.transform.up * 0.75f;
                body.velocity = -8 * tile.transform.up;
                EngineHost.Frames(3);
                body.position = new Vector3(0, 0.2f, 0);
                body.velocity = Vector3.zero;
                EngineHost.Frames(2);
            }
            // Each solved puzzle takes one point of health.
            Assert.Equal(health - 1, cybur.health);
            Bosses.Until(() => Bosses.Count<ForestPuzzleTile>(t => true) == 0, 60);
        }
        // After the last puzzle the death cutscene holds control for 120 frames, then the music
        // has stopped.
        Assert.False(marble.enabled);
        Assert.False(OverlayCamera.gamePauseEnabled);
        EngineHost.Frames(120);
        Assert.True(marble.enabled);
        Assert.True(OverlayCamera.gamePauseEnabled);
        Assert.False(music.isPlaying);

        // Once the boss object is destroyed, the test counts 26 debris pieces, 10 ion cells kept
        // out of the save file and 100 boss ions saved.
        Bosses.Until(() => cybur == null, 600);
        Assert.Equal(26, Bosses.Count<ShrinkDestroy>(s => true));
        Assert.Equal(10, Bosses.Count<IonCell>(cell => cell.notInSaveFile));
        Assert.Equal(100, BossFlagSaving.GetBossIons());
        Assert.Empty(EngineHost.log.FindAll(l => l.StartsWith("exception")));
    }

    [Fact]
    public void ALaserBlockFiresAtTheMarbleOnlyOnceCyburHasTurnedItToThePlayer()
    {
        Cybur cybur = Build();
        // Rotated -90 about x, the block does not show its beam and the marble is not respawned in
        // 30 frames.
        GameObject block = Object.Instantiate(cybur.blockPrefab, new Vector3(0, 0.2f, -8), Quaternion.Euler(-90, 0, 0));
        block.GetComponent<CyburSpawnCube>().cybur = cybur;
        EngineHost.Frames(30);
        Assert.False(block.GetComponentInChildren<Renderer>().enabled);
        Assert.Equal(0, marble.respawnCount);

        // Turned to +90, the beam shows and the marble respawns once within two frames.
        block.transform.rotation = Quaternion.Euler(90, 0, 0);
        EngineHost.Frames(2);
        Assert.True(block.GetComponentInChildren<Renderer>().enabled);
        Assert.Equal(1, marble.respawnCount);
    }
}
