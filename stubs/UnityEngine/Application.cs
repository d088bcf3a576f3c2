// Stand-in for UnityEngine's Application, Debug, Cursor and Screen (the Unity engine
// is not here). The data paths are folders a host can point elsewhere (EngineHost); Quit ends the
// loop after OnApplicationQuit; Debug writes to EngineHost.log and the host's log file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.persistentDataPath);
                return EngineHost.persistentDataPath;
            }
        }

        public static string dataPath
        {
            get { return EngineHost.dataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineHost.dataPath, "StreamingAssets"); }
        }

        public static void Quit()
        {
            EngineHost.RequestQuit();
        }
    }

    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            string line = kind + message;
            EngineHost.log.Add(line);
            if (EngineHost.logFile != null)
            {
                File.AppendAllText(EngineHost.logFile, line + Environment.NewLine);
            }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("exception: ", exception);
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
        internal static Texture2D texture;

        /// <summary>
        /// The hotspot and cursorMode arguments are ignored and only the texture is kept, so
        /// nothing on screen changes; Unity draws the given texture as the cursor with its hotspot
        /// at the pointer.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        private static readonly Resolution[] available =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };
        internal static Resolution current = available[2];
        internal static FullScreenMode mode = FullScreenMode.FullScreenWindow;
        /// <summary>The desktop's own mode, which currentResolution reports while windowed, as Unity's does; unset, it follows the window.</summary>
        internal static Resolution? desktop;

        static Screen()
        {
            EngineHost.ResetHooks += () =>
            {
                current = available[2];
                mode = FullScreenMode.FullScreenWindow;
                desktop = null;
            };
        }

        public static int width
        {
            get { return current.width; }
        }

        public static int height
        {
            get { return current.height; }
        }

        /// <summary>The modes of a plausible monitor (nothing is shown), smallest first.</summary>
        public static Resolution[] resolutions
        {
            get { return (Resolution[])available.Clone(); }
        }

        public static Resolution currentResolution
        {
            get { return mode == FullScreenMode.Windowed && desktop.HasValue ? desktop.Value : current; }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return mode; }
            set { mode = value; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The new size shows in width and height at once; in Unity the switch takes place only
            // when the current frame has finished.
            current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
            mode = fullscreenMode;
        }
    }
}
