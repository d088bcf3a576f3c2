// Stand-in for UnityEngine's audio (the Unity engine is not here): AudioClip, AudioSource,
// AudioSettings and UnityEngine.Audio's AudioMixer and AudioMixerGroup. Nothing is heard: clips have a
// length but no data, and a playing source only moves its play position along the audio clock.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int sampleCount, channelCount, sampleRate;

        private AudioClip()
        {
        }

        /// <summary>A clip of the given length in samples (per channel) at the given rate; there is no data.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored, as there is no sample data to stream.
            return new AudioClip { name = name, sampleCount = Math.Max(0, lengthSamples), channelCount = channels, sampleRate = frequency };
        }

        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0; } }
        public int samples { get { return sampleCount; } }
        public int frequency { get { return sampleRate; } }
        public int channels { get { return channelCount; } }
    }

    public sealed class AudioSettings
    {
        private AudioSettings()
        {
        }

        /// <summary>The audio clock in seconds; it follows the frame loop's unscaled time.</summary>
        public static double dspTime { get { return EngineHost.unscaledTime; } }
    }

    /// <summary>Plays a clip by moving its play position along the audio clock, once a frame; nothing is heard.</summary>
    public sealed class AudioSource : Behaviour
    {
        internal struct OneShot
        {
            public AudioClip clip;
            public float volumeScale;
        }

        private static readonly List<WeakReference<AudioSource>> sources = new List<WeakReference<AudioSource>>();
        private static int lastTickFrame;

        private AudioClip clipValue;
        private float volumeValue = 1, pitchValue = 1, spatialBlendValue;
        private bool loopValue, muteValue, playOnAwakeValue = true;
        private AudioMixerGroup mixerGroup;
        [NonSerialized] private double position;
        [NonSerialized] private double fromDsp;
        [NonSerialized] private bool playing, live;
        /// <summary>Every PlayOneShot the source took, in order (a host or test reads them).</summary>
        [NonSerialized] internal readonly List<OneShot> oneShots = new List<OneShot>();

        static AudioSource()
        {
            lastTickFrame = EngineHost.frameCount;
            EngineHost.FrameEnded += Tick;
            EngineHost.ResetHooks += () =>
            {
                lastTickFrame = 0;
                Prune();
            };
        }

        public AudioSource()
        {
            sources.Add(new WeakReference<AudioSource>(this));
        }

        public AudioClip clip
        {
            get { return clipValue; }
            set
            {
                if (!ReferenceEquals(clipValue, value))
                {
                    playing = false;
                    position = 0;
                }
                clipValue = value;
            }
        }

        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get { return pitchValue; } set { Wake(); pitchValue = value; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public bool mute { get { return muteValue; } set { muteValue = value; } }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public float spatialBlend { get { return spatialBlendValue; } set { spatialBlendValue = Mathf.Clamp01(value); } }
        public AudioMixerGroup outputAudioMixerGroup { get { return mixerGroup; } set { mixerGroup = value; } }

        public bool isPlaying
        {
            get
            {
                Wake();
                return playing;
            }
        }

        public float time
        {
            get
            {
                Wake();
                return Frequency > 0 ? (float)(position / Frequency) : 0;
            }
            set { SetPosition((double)value * Frequency); }
        }

        public int timeSamples
        {
            get
            {
                Wake();
                int count = clipValue != null ? clipValue.samples : 0;
                return count > 0 ? (int)Math.Min(Math.Round(position), count - 1) : 0;
            }
            set { SetPosition(value); }
        }

        public void Play()
        {
            Wake();
            if (CanPlay())
            {
                if (playing)
                {
                    position = 0;
                }
                playing = true;
                fromDsp = FrameStartDsp();
            }
        }

        /// <summary>Plays from the moment AudioSettings.dspTime reaches the given time; isPlaying is true while it waits.</summary>
        public void PlayScheduled(double time)
        {
            Wake();
            if (CanPlay())
            {
                if (playing)
                {
                    position = 0;
                }
                playing = true;
                fromDsp = Math.Max(time, FrameStartDsp());
            }
        }

        public void Stop()
        {
            Wake();
            playing = false;
            position = 0;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1);
        }

        /// <summary>Plays a clip over whatever the source plays, without changing clip or isPlaying; recorded in oneShots.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Wake();
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
            }
            else if (CanPlay(false))
            {
                oneShots.Add(new OneShot { clip = clip, volumeScale = volumeScale });
            }
        }

        private int Frequency { get { return clipValue != null ? clipValue.frequency : 0; } }

        private bool Live { get { return !destroyed && owner != null && owner.scene != null && isActiveAndEnabled; } }

        private bool CanPlay(bool needsClip = true)
        {
            if (!Live)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return !needsClip || clipValue != null;
        }

        /// <summary>Where the current frame began on the audio clock (now, between frames).</summary>
        private static double FrameStartDsp()
        {
            double now = AudioSettings.dspTime;
            return EngineHost.frameCount == lastTickFrame ? now : Math.Max(0, now - EngineHost.unscaledDeltaTime);
        }

        private void SetPosition(double samples)
        {
            Wake();
            int count = clipValue != null ? clipValue.samples : 0;
            position = count > 0 ? Math.Clamp(samples, 0, count - 1) : 0;
        }

        /// <summary>Follows the source becoming active (play on awake) or inactive (stop), as Unity's OnEnable/OnDisable do.</summary>
        private void Wake()
        {
            // Activation is noticed only when Wake runs: from isPlaying, time, timeSamples, pitch,
            // Play, PlayScheduled, Stop, PlayOneShot and the end-of-frame Tick. Unity runs
            // OnEnable and OnDisable the moment the source or its object changes state.
            bool now = Live;
            if (now == live)
            {
                return;
            }
            live = now;
            if (now)
            {
                if (playOnAwakeValue && clipValue != null && !playing)
                {
                    playing = true;
                    fromDsp = FrameStartDsp();
                }
            }
            else
            {
                playing = false;
                position = 0;
            }
        }

        private void Advance(double now)
        {
            Wake();
            if (!playing || now <= fromDsp)
            {
                return;
            }
            int count = clipValue.samples;
            position += (now - fromDsp) * clipValue.frequency * pitchValue;
            fromDsp = now;
            if (count <= 0)
            {
                playing = false;
                position = 0;
            }
            else if (position >= count || position < 0)
            {
                if (loopValue)
                {
                    position = ((position % count) + count) % count;
                }
                else
                {
                    playing = false;
                    position = 0;
                }
            }
        }

        private static void Tick(float deltaTime)
        {
            double now = AudioSettings.dspTime;
            foreach (WeakReference<AudioSource> reference in sources.ToArray())
            {
                if (reference.TryGetTarget(out AudioSource source) && !source.destroyed)
                {
                    source.Advance(now);
                }
            }
            lastTickFrame = EngineHost.frameCount;
            Prune();
        }

        private static void Prune()
        {
            sources.RemoveAll(r => !r.TryGetTarget(out AudioSource source) || source.destroyed);
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters a script sets by name; nothing is mixed.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is always returned; Unity's SetFloat returns false for a
            // name the mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            // Only names passed to SetFloat are found; in Unity an exposed parameter already has a
            // value from the mixer asset before any SetFloat.
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
