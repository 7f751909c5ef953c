// Stand-in for Master Audio (Dark Tonic): SoundGroupVariation, one voice of a sound group (an AudioSource on a
// child of the group), and DynamicSoundGroupCreator, the component of the sound-group prefabs.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation : MonoBehaviour
    {
        internal string groupName;
        AudioSource _audio;
        Transform _follow;
        float _volumePercent = 1f, _fadeFrom, _fadeTo, _fadeTime, _fadeElapsed;
        bool _fading, _stopAfterFade;

        public AudioSource VarAudio => _audio != null ? _audio : (_audio = GetComponent<AudioSource>());
        public Transform Trans => transform;
        public bool IsPlaying => VarAudio.isPlaying;

        public AudioLowPassFilter LowPassFilter => Filter<AudioLowPassFilter>();
        public AudioDistortionFilter DistortionFilter => Filter<AudioDistortionFilter>();

        T Filter<T>() where T : Component
        {
            T f = GetComponent<T>();
            return f != null ? f : gameObject.AddComponent<T>();
        }

        internal void Play(float volumePercent, float pitch, float delay, Vector3 position, Transform follow)
        {
            _fading = false;
            _volumePercent = volumePercent;
            _follow = follow;
            transform.position = position;
            VarAudio.pitch = pitch;
            RefreshVolume();
            if (delay > 0f) VarAudio.PlayDelayed(delay); else VarAudio.Play();
        }

        /// <summary>The source's volume: this play's volume percentage times the group and master volumes.</summary>
        internal void RefreshVolume()
        {
            VarAudio.volume = _volumePercent * MasterAudio.GroupVolume(groupName) * MasterAudio.MasterVolumeLevel;
        }

        /// <summary>
        /// This stub ignores both flags; Master Audio uses them to control end-of-clip detection
        /// and whether linked groups are stopped too.
        /// </summary>
        public void Stop(bool stopEndDetection = false, bool skipLinked = false)
        {
            _fading = false;
            _follow = null;
            VarAudio.Stop();
        }

        public void AdjustVolume(float volumePercentage)
        {
            _fading = false;
            _volumePercent = volumePercentage;
            RefreshVolume();
        }

        public void FadeToVolume(float newVolume, float fadeTime) => Fade(newVolume, fadeTime, false);

        public void FadeOutNow(float fadeTime) => Fade(0f, fadeTime, true);

        void Fade(float to, float time, bool stop)
        {
            _fadeFrom = _volumePercent;
            _fadeTo = to;
            _fadeTime = time;
            _fadeElapsed = 0f;
            _stopAfterFade = stop;
            _fading = true;
            if (time <= 0f) Update();
        }

        void Update()
        {
            if (_fading)
            {
                _fadeElapsed += Time.unscaledDeltaTime;
                float k = _fadeTime > 0f ? Mathf.Clamp01(_fadeElapsed / _fadeTime) : 1f;
                _volumePercent = Mathf.Lerp(_fadeFrom, _fadeTo, k);
                RefreshVolume();
                if (k >= 1f)
                {
                    _fading = false;
                    if (_stopAfterFade) Stop();
                }
            }
            if (_follow != null && IsPlaying) transform.position = _follow.position;
        }
    }

    /// <summary>Holds sound groups that join Master Audio while it exists; the prefabs carry no audio data here.</summary>
    public class DynamicSoundGroupCreator : MonoBehaviour { }
}
