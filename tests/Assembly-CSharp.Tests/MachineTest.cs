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
        T part = Part(name, position, parent).AddComponent<T>();
        if (part is Saveable saveable)
        {
            saveable.identifier = name;
        }
        return part;
    }

    protected static Transform In(Transform parent, float x = 0)
    {
        return Part("Part", new Vector3(x, 0, 0), parent).transform;
    }

    protected static AudioSource Sound(string name)
    {
        return Part(name, Vector3.zero).GetComponent<AudioSource>();
    }

    protected static Renderer Shown(string name, Transform parent = null)
    {
        Renderer renderer = Part<MeshRenderer>(name, Vector3.zero, parent);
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

    /// <summary>Saves, then loads the level again with the content its scene holds.</summary>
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

    protected static bool Near(Transform t, float x, float y, float z)
    {
        return Quaternion.Angle(t.localRotation, Quaternion.Euler(x, y, z)) < 1.5f;
    }

    protected static bool Playing(Component part)
    {
        return part.GetComponent<AudioSource>().isPlaying;
    }
}
