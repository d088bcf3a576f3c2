// Stand-in for UnityEngine.PostProcessing, the v1 post-processing stack (the Unity engine is not here):
// a profile of effect models, each an enabled flag and a settings struct that callers copy, change
// and store back. Plain holders; no effect is applied.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        private bool isEnabled;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
    }

    [Serializable]
    public class ChromaticAberrationModel : PostProcessingModel
    {
    }

    [Serializable]
    public class GrainModel : PostProcessingModel
    {
    }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
    }

    [Serializable]
    public class BloomModel : PostProcessingModel
    {
        [Serializable]
        public struct BloomSettings
        {
            public float intensity;
        }

        [Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }

        /// <summary>
        /// Bloom settings here hold only intensity, starting at 0.5 as in the v1 stack's defaults,
        /// whose bloom settings also carry threshold, soft knee, radius and lens-dirt fields.
        /// </summary>
        private Settings current = new Settings { bloom = new BloomSettings { intensity = 0.5f } };

        public Settings settings
        {
            get { return current; }
            set { current = value; }
        }
    }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        [Serializable]
        public struct BasicSettings
        {
            public float postExposure;
        }

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
        }

        /// <summary>
        /// Left at the struct default, so postExposure starts at 0 as in the v1 stack, whose
        /// colour-grading settings also carry tonemapping, colour wheels, channel mixer and curves
        /// groups, and more basic fields such as saturation and contrast.
        /// </summary>
        private Settings current;

        public Settings settings
        {
            get { return current; }
            set { current = value; }
        }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float focalLength;
        }

        /// <summary>
        /// Only focalLength exists here; the v1 depth-of-field settings also hold focus distance
        /// and aperture.
        /// </summary>
        private Settings current = new Settings { focalLength = 50 };

        public Settings settings
        {
            get { return current; }
            set { current = value; }
        }
    }

    [Serializable]
    public class MotionBlurModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float shutterAngle;
        }

        private Settings current = new Settings { shutterAngle = 270 };

        public Settings settings
        {
            get { return current; }
            set { current = value; }
        }
    }

    [Serializable]
    public class ScreenSpaceReflectionModel : PostProcessingModel
    {
        public enum SSRResolution
        {
            High,
            Low
        }

        [Serializable]
        public struct ReflectionSettings
        {
            public SSRResolution reflectionQuality;
        }

        [Serializable]
        public struct Settings
        {
            public ReflectionSettings reflection;
        }

        private Settings current = new Settings { reflection = new ReflectionSettings { reflectionQuality = SSRResolution.Low } };

        public Settings settings
        {
            get { return current; }
            set { current = value; }
        }
    }
}
