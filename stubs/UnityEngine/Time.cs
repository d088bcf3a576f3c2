// Stand-in for UnityEngine's Time (the Unity engine is not here): the clocks follow EngineHost's frame loop.
namespace UnityEngine
{
    /// <summary>
    /// Every clock reads or writes an EngineHost field; while EngineHost.inFixedStep is set,
    /// deltaTime and time give the fixed-step values, as Unity does inside FixedUpdate.
    /// </summary>
    public static class Time
    {
        public static float deltaTime
        {
            get { return EngineHost.inFixedStep ? EngineHost.fixedDeltaTime : EngineHost.deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineHost.unscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return EngineHost.fixedDeltaTime; }
            set { EngineHost.fixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return EngineHost.timeScale; }
            set { EngineHost.timeScale = value; }
        }

        public static float time
        {
            get { return EngineHost.inFixedStep ? EngineHost.fixedTime : EngineHost.time; }
        }

        public static float fixedTime
        {
            get { return EngineHost.fixedTime; }
        }

        public static float unscaledTime
        {
            get { return EngineHost.unscaledTime; }
        }

        public static int frameCount
        {
            get { return EngineHost.frameCount; }
        }
    }
}
