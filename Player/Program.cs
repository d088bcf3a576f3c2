// The start: builds the game's first scene in code, as Unity's scene file would, and runs the
// frame loop of the engine stand-in at 60 frames a second, one step at a time. A step "KEY:N"
// holds KEY (a Unity key name; "KEY+KEY:N" holds several) for N frames, a bare "N" runs N frames
// with nothing held; after each step one line tells the frame, the scene and its state. A step
// "@X,Y" puts the pointer at a screen point and runs no frame. After the last step the game quits
// as a closed player does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        //Application.dataPath: the Data folder shipped beside the program, unless UNITY_DATA_PATH names another
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DATA_PATH")))
        {
            EngineHost.dataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
        }
        List<string> steps = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                EngineHost.persistentDataPath = args[++i];
            }
            else
            {
                steps.Add(args[i]);
            }
        }

        EngineHost.logFile = System.IO.Path.Combine(Application.persistentDataPath, "Player.log");
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.dataPath, "GamepadConfigs")); //the game's data has this folder
        System.IO.File.WriteAllText(EngineHost.logFile, "");
        //The pointer rests above the window, over no menu item, until a step "@X,Y" moves it
        EngineHost.SetMousePosition(new Vector3(Screen.currentResolution.width / 2, Screen.currentResolution.height * 3, 0));
        Scenes.Register();
        EngineHost.StartScene(Scenes.title);
        foreach (string step in steps)
        {
            if (step.StartsWith("@"))
            {
                string[] point = step.Substring(1).Split(',');
                if (point.Length != 2 || !int.TryParse(point[0], out int x) || !int.TryParse(point[1], out int y))
                {
                    Console.Error.WriteLine("A pointer step is @X,Y (pixels from the screen's bottom left); not \"" + step + "\".");
                    return 2;
                }
                EngineHost.SetMousePosition(new Vector3(x, y, 0));
                continue;
            }
            int split = step.LastIndexOf(':');
            string count = split < 0 ? step : step.Substring(split + 1);
            if (!int.TryParse(count, out int frames) || frames < 0)
            {
                Console.Error.WriteLine("A step is KEY:N, KEY+KEY:N or N (frames); not \"" + step + "\".");
                return 2;
            }
            EngineHost.Hold(split < 0 ? new string[0] : step.Substring(0, split).Split('+'));
            EngineHost.Frames(frames);
            Console.WriteLine("frame " + Time.frameCount + "  scene " + SceneManager.GetActiveScene().name + "  " + Scenes.Describe());
            if (EngineHost.hasQuit)
            {
                break;
            }
        }
        EngineHost.Quit();
        return 0;
    }
}
