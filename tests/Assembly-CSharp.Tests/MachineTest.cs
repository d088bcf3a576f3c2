using System;
using UnityEngine;

/// <summary>Level machinery in the first level: parts built in code as a scene holds them, and a reload through the save file.</summary>
public abstract class MachineTest : LevelTest
{
    /// <summary>A part with a silent one-second sound, at a local position under the parent.</summary>
    protected static GameObject Part(string name, Vector3 position, Transform parent = null)
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent, false);
        part.transform.localPosition = position;
        AudioSource source = part.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = LevelScene.Clip(name, 1);
        return part;
    }

    protected static T Part<T>(string name, Vector3 position, Transform parent = null) where T : Component
    {
        return Part(name, position, parent).AddComponent<T>();
    }

    protected static Renderer Shown(string name, Vector3 position, Transform parent = null)
    {
        Renderer renderer = Part<MeshRenderer>(name, position, parent);
        renderer.sharedMaterial = LevelScene.Blank(name);
        return renderer;
    }

    protected static Rigidbody Body(string name, Vector3 position, Transform parent = null)
    {
        Rigidbody body = Part<Rigidbody>(name, position, parent);
        body.gameObject.AddComponent<BoxCollider>();
        body.useGravity = false;
        return body;
    }

    /// <summary>Saves, then loads the level again with the content its scene holds, built before the save system loads.</summary>
    protected static void Reload(Action content)
    {
        SaveSystem.SaveGame();
        EngineHost.RegisterScene(Scenes.firstLevel, () =>
        {
            LevelScene.Build();
            content();
        });
        EngineHost.StartScene(Scenes.firstLevel);
    }

    protected static bool Playing(Component part)
    {
        return part.GetComponent<AudioSource>().isPlaying;
    }
}
