/*
 * Gives each test a fresh engine, an empty "test" scene and its own temporary data folder, and
 * Dispose quits the engine and deletes that folder. Tests run one at a time because EngineHost and
 * the settings reset here are static and shared.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Every test starts from a fresh engine, an empty scene and its own data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataFolder;

    protected EngineTest()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "marble-tests", Guid.NewGuid().ToString("N"));
        EngineHost.persistentDataPath = Path.Combine(dataFolder, "persistent");
        EngineHost.dataPath = Path.Combine(dataFolder, "data");
        EngineHost.Reset();
        // Clears the private static configFiles so that a value left by an earlier test does not
        // carry into this one.
        typeof(InputConfigAdjustment).GetField("configFiles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Menu.clickDelay = 0;
        SaveSystem.SetSaveNumber(0);
        EngineHost.StartScene("test");
    }

    /// <summary>
    /// The Exists check matters because Directory.Delete throws when the folder is missing, and the
    /// true argument deletes its contents too.
    /// </summary>
    public void Dispose()
    {
        EngineHost.Quit();
        EngineHost.Reset();
        if (Directory.Exists(dataFolder))
        {
            Directory.Delete(dataFolder, true);
        }
    }

    /// <summary>A mesh renderer with a blank material of its own.</summary>
    protected static Renderer Painted(GameObject owner)
    {
        MeshRenderer renderer = owner.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = LevelScene.Blank(owner.name);
        return renderer;
    }

    protected string SaveFile(int number = 0)
    {
        // For example, number 0 gives saveData0.dat in the persistent folder.
        return Path.Combine(EngineHost.persistentDataPath, "saveData" + number + ".dat");
    }
}
