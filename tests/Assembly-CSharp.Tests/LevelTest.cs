using UnityEngine;

/// <summary>Tests that play in the first level as Player builds it: the managers, the marble on its floor and the camera.</summary>
public abstract class LevelTest : EngineTest
{
    protected readonly MarbleControl marble;
    protected readonly Rigidbody body;

    protected LevelTest()
    {
        EngineHost.SetMousePosition(new Vector3(Screen.currentResolution.width / 2, Screen.currentResolution.height * 3, 0));
        Scenes.Register();
        EngineHost.StartScene(Scenes.firstLevel);
        marble = Object.FindObjectOfType<MarbleControl>();
        body = marble.GetComponent<Rigidbody>();
        EngineHost.Frames(30);
    }

    /// <summary>Holds the keys for the frames, then lets go.</summary>
    protected static void Press(int frames, params string[] keys)
    {
        EngineHost.Hold(keys);
        EngineHost.Frames(frames);
        EngineHost.Hold();
    }
}
