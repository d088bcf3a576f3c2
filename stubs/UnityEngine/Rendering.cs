// Stand-in for UnityEngine's cameras, lights, particle systems and render/quality settings (the Unity
// engine is not here): plain holders of their data; nothing is drawn. Camera.main and
// ScreenPointToRay work; ScreenCapture writes a 1x1 placeholder PNG.
using System.IO;

namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public class Camera : Behaviour
    {
        private float fov = 60;
        private float near = 0.3f;
        private float far = 1000;
        private int mask = -1;
        private RenderingPath path = RenderingPath.UsePlayerSettings;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in EngineHost.FindAll<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float fieldOfView
        {
            get { return fov; }
            set { fov = value; }
        }

        /// <summary>
        /// Internal here, unlike Unity, where nearClipPlane is public.
        /// </summary>
        internal float nearClipPlane
        {
            get { return near; }
            set { near = value; }
        }

        public float farClipPlane
        {
            get { return far; }
            set { far = value; }
        }

        public int cullingMask
        {
            get { return mask; }
            set { mask = value; }
        }

        public RenderingPath renderingPath
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Screen.width and Screen.height stand for the whole view, so the camera's pixel rect is
        /// not used, unlike Unity, which maps the point through it; position.z is ignored, as in
        /// Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            float tanHalf = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (2 * position.x / Screen.width - 1) * tanHalf * aspect;
            float y = (2 * position.y / Screen.height - 1) * tanHalf;
            Vector3 direction = transform.TransformDirection(new Vector3(x, y, 1));
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }

    public sealed class Light : Behaviour
    {
        private Color lightColor = Color.white;
        private float lightIntensity = 1;
        private float lightRange = 10;

        public Color color
        {
            get { return lightColor; }
            set { lightColor = value; }
        }

        public float intensity
        {
            get { return lightIntensity; }
            set { lightIntensity = value; }
        }

        public float range
        {
            get { return lightRange; }
            set { lightRange = value; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] private bool playing, live;

        public bool isPlaying
        {
            get
            {
                Wake();
                return playing;
            }
        }

        /// <summary>Follows the system's object becoming active (it plays, Unity's play on awake by default) or inactive (it stops).</summary>
        private void Wake()
        {
            bool now = !destroyed && owner != null && owner.scene != null && owner.activeInHierarchy;
            if (now != live)
            {
                live = now;
                playing = now;
            }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts this system, and with withChildren the systems below it too.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.Wake();
                system.playing = true;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.Wake();
                system.playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public static class RenderSettings
    {
        private static readonly Color defaultAmbient = new Color(0.212f, 0.227f, 0.259f, 1);

        static RenderSettings()
        {
            EngineHost.ResetHooks += () =>
            {
                fog = false;
                ambientLight = defaultAmbient;
            };
        }

        public static bool fog { get; set; }
        public static Color ambientLight { get; set; } = defaultAmbient;
    }

    public static class QualitySettings
    {
        static QualitySettings()
        {
            EngineHost.ResetHooks += Defaults;
            Defaults();
        }

        /// <summary>
        /// These are fixed starting values, restored by every engine reset; in Unity they come from
        /// the project's active quality level.
        /// </summary>
        private static void Defaults()
        {
            shadows = ShadowQuality.All;
            shadowResolution = ShadowResolution.VeryHigh;
            shadowCascades = 4;
            vSyncCount = 1;
        }

        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static int shadowCascades { get; set; }
        public static int vSyncCount { get; set; }
    }

    public static class ScreenCapture
    {
        // A valid 1x1 black RGB PNG: nothing is drawn, so there is nothing else to capture.
        private static readonly byte[] placeholderPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
            0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x60, 0x60, 0x00,
            0x00, 0x00, 0x04, 0x00, 0x01, 0xF6, 0x17, 0x38, 0x55, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
            0x44, 0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>Writes the placeholder PNG; a relative path is taken under Application.persistentDataPath, as on Unity's mobile players.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The file is written at once, unlike Unity, where the capture is written later in the
            // frame.
            File.WriteAllBytes(path, placeholderPng);
        }
    }
}

namespace UnityEngine.Rendering
{
    // The scripts only import this namespace; one type makes it exist.
    internal static class RenderingNamespace
    {
    }
}

namespace UnityEngine.Experimental.GlobalIllumination
{
    // The scripts only import this namespace; one type makes it exist (no LightType here).
    internal static class GlobalIlluminationNamespace
    {
    }
}
