// Stands in for Unity's audio (AudioSource, AudioClip, AudioListener, AudioLowPassFilter, AudioDistortionFilter,
// AudioRolloffMode, UnityEngine.Audio.AudioMixerGroup): state only. Nothing is heard; a source keeps its settings and
// counts as playing from Play until its clip's length has passed on Time.time (forever when looping).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        internal AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float panStereo;
        public int priority = 128;
        public float dopplerLevel = 1f;
        public float spread;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool bypassEffects, ignoreListenerPause, ignoreListenerVolume;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool m_Playing, m_Paused;
        float m_StartClock, m_TimeAtStart, m_PausedTime;
        /// <summary>Clips given to PlayOneShot, in order (stand-in record, not Unity API).</summary>
        public readonly List<AudioClip> standInOneShots = new List<AudioClip>();

        static float Now => Time.time;
        float Length => clip != null ? clip.length : 0f;
        float Elapsed => m_Paused ? m_PausedTime : m_TimeAtStart + (Now - m_StartClock) * Mathf.Abs(pitch);

        /// <summary>Playing from Play until the clip's length has passed (forever when looping), unless paused or stopped.</summary>
        public bool isPlaying => m_Playing && !m_Paused && clip != null && (loop || Elapsed < Length);
        public float time
        {
            get { if (!m_Playing) return m_TimeAtStart; float e = Elapsed; return loop && Length > 0f ? e % Length : Mathf.Min(e, Length); }
            set { m_TimeAtStart = value; m_StartClock = Now; m_PausedTime = value; }
        }
        public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set { if (clip != null) time = (float)value / clip.frequency; } }

        public void Play() { m_Playing = true; m_Paused = false; m_TimeAtStart = 0f; m_StartClock = Now; }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay) { Play(); m_StartClock = Now + delay; }
        /// <summary>
        /// Starts at once and ignores the scheduled time, unlike Unity, which starts the source at
        /// that time on the audio DSP clock.
        /// </summary>
        public void PlayScheduled(double time) => Play();
        /// <summary>
        /// Only appends the clip to standInOneShots and ignores volumeScale, unlike Unity, which
        /// plays the clip once at that volume over whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => standInOneShots.Add(clip);
        public void Stop() { m_Playing = false; m_Paused = false; m_TimeAtStart = 0f; }
        public void Pause() { if (m_Playing && !m_Paused) { m_PausedTime = Elapsed; m_Paused = true; } }
        public void UnPause() { if (m_Paused) { m_Paused = false; m_TimeAtStart = m_PausedTime; m_StartClock = Now; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
    }

    public class AudioDistortionFilter : Behaviour
    {
        public float distortionLevel = 0.5f;
    }
}
