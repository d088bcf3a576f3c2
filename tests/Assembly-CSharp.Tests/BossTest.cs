/*
 * Base class for the boss tests. It adds small builders for arena parts: bare objects, bones,
 * silent sounds, cutscene shots and boss titles. It also adds scene-wide counters and a log check
 * that fail a test when an exception was logged.
 */
using UnityEngine;
using Xunit;

//The first level, and the parts every boss arena is made of
public abstract class BossTest : LevelTest
{
    protected static GameObject Part(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject part = new GameObject(name);
        // With worldPositionStays false, the position set below is local to the parent; a null
        // parent leaves the object at the scene root.
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        return part;
    }

    protected static Transform Bone(string name, Transform parent, Vector3 position = default(Vector3))
    {
        return Part(name, parent, position).transform;
    }

    //An AudioSource with a silent clip, not playing
    protected static AudioSource Sound(GameObject owner, float seconds = 1)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        source.playOnAwake = false;
        // The clip takes the owner's name, so each sound can be told apart by name.
        source.clip = LevelScene.Clip(owner.name, seconds);
        return source;
    }

    protected static Cutscene Shot(string name)
    {
        // The shot sits at (0, 20, -20) and its length is set to 2.
        Cutscene cutscene = Part(name, null, new Vector3(0, 20, -20)).AddComponent<Cutscene>();
        cutscene.length = 2;
        return cutscene;
    }

    protected static void Title(GameObject boss, string title)
    {
        boss.AddComponent<DelayShowTitle>().title = title;
    }

    protected static int Count<T>() where T : Component
    {
        // FindObjectsOfType skips inactive objects, so only active components are counted.
        return Object.FindObjectsOfType<T>().Length;
    }

    protected static int Count(string name)
    {
        // Matches the exact name across all active transforms, so "Core(Clone)" is counted apart
        // from any object named "Core".
        return System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == name).Length;
    }

    protected static void NoErrors()
    {
        // Any engine log line that starts with "exception" fails the test.
        Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("exception"));
    }
}
