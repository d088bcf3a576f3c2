using UnityEngine;

/// <summary>Level machinery in the first level: parts built in code the way a scene holds them.</summary>
public abstract class MachineTest : LevelTest
{
    protected static readonly Material off = LevelScene.Blank("Off"), on = LevelScene.Blank("On");

    /// <summary>A part with its script, a sound and, given a size, a box collider.</summary>
    protected static T Part<T>(string name, Vector3 position = default, Vector3 size = default, Transform parent = null) where T : Component
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(parent, false);
        part.transform.position = position;
        if (size != Vector3.zero)
        {
            part.AddComponent<BoxCollider>().size = size;
        }
        AudioSource sound = part.AddComponent<AudioSource>();
        sound.playOnAwake = false;
        sound.clip = LevelScene.Clip(name, 1);
        return typeof(T) == typeof(Transform) ? part.transform as T : part.AddComponent<T>();
    }

    protected static T Trigger<T>(string name, Vector3 position, Vector3 size) where T : Component
    {
        T part = Part<T>(name, position, size);
        part.GetComponent<Collider>().isTrigger = true;
        return part;
    }

    protected static Transform Child(Component parent)
    {
        return Part<Transform>(parent.name + " Part", parent.transform.position, default, parent.transform);
    }

    protected static Renderer Glass(string name)
    {
        return new GameObject(name).AddComponent<MeshRenderer>();
    }

    /// <summary>Puts the marble there at rest.</summary>
    protected void Put(Vector3 position)
    {
        body.position = position;
        body.velocity = Vector3.zero;
    }
}
