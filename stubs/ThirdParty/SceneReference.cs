// Stand-in for the SceneReference scene-picker asset (not here): holds a scene's path as the
// inspector would set it and turns into that string where a scene name or path is wanted.
using System;

[Serializable]
public class SceneReference
{
    /// <summary>The scene's path or name, as SceneManager.LoadScene takes it.</summary>
    public string ScenePath = "";

    public SceneReference()
    {
    }

    public SceneReference(string scenePath)
    {
        ScenePath = scenePath;
    }

    public static implicit operator string(SceneReference reference)
    {
        return reference?.ScenePath;
    }

    public override string ToString()
    {
        return ScenePath;
    }
}
