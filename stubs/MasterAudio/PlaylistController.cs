// Stand-in for Master Audio (Dark Tonic): PlaylistController, a music player named by its object. It keeps the
// current playlist and song, play/pause state and the playlist volume (with fades); the song plays on
// ActiveAudioSource until it is changed, paused or stopped.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        AudioSource _audio;
        string _playlist, _song;
        int _songIndex;
        float _volume = 1f, _fadeFrom, _fadeTo, _fadeTime, _fadeElapsed;
        bool _fading;

        public string ControllerName => name;

        public AudioSource ActiveAudioSource
        {
            get
            {
                if (_audio == null)
                {
                    _audio = gameObject.AddComponent<AudioSource>();
                    _audio.playOnAwake = false;
                    _audio.loop = true;
                }
                return _audio;
            }
        }

        public float PlaylistVolume
        {
            get => _volume;
            set { _volume = value; _fading = false; RefreshVolume(); }
        }

        internal void RefreshVolume() => ActiveAudioSource.volume = _volume * MasterAudio.PlaylistMasterVolume;

        public void ChangePlaylist(string playlistName, bool playFirstClip = true)
        {
            // This stub accepts any playlist name; Master Audio looks the name up among its
            // playlists and logs an error for an unknown one.
            _playlist = playlistName;
            _songIndex = 0;
            _song = null;
            ActiveAudioSource.Stop();
            if (playFirstClip) PlaySong();
            else Debug.Log("MasterAudio: playlist controller '" + ControllerName + "' set to playlist '" + playlistName + "'");
        }

        public void PlayNextSong()
        {
            // With no song list, this index only grows; Master Audio moves to the playlist's next
            // song and wraps around or stops at the end.
            _songIndex++;
            _song = null;
            PlaySong();
        }

        public void TriggerPlaylistClip(string clipName)
        {
            _song = clipName;
            PlaySong();
        }

        /// <summary>There is no music data: the song is a blank looping clip named after it.</summary>
        void PlaySong()
        {
            string song = _song ?? _playlist + " song " + (_songIndex + 1);
            Debug.Log("MasterAudio: playlist controller '" + ControllerName + "' plays '" + song + "' of playlist '" + _playlist + "'");
            RefreshVolume();
            ActiveAudioSource.clip = AudioClip.Create(song, 1, 1, 44100, false);
            ActiveAudioSource.Play();
        }

        public void PausePlaylist() => ActiveAudioSource.Pause();
        public void UnpausePlaylist() => ActiveAudioSource.UnPause();

        public void StopPlaylist()
        {
            _fading = false;
            ActiveAudioSource.Stop();
        }

        public void FadeToVolume(float targetVolume, float fadeTime)
        {
            _fadeFrom = _volume;
            _fadeTo = targetVolume;
            _fadeTime = fadeTime;
            _fadeElapsed = 0f;
            _fading = true;
            if (fadeTime <= 0f) Update();
        }

        void Update()
        {
            if (!_fading) return;
            _fadeElapsed += Time.unscaledDeltaTime;
            float k = _fadeTime > 0f ? Mathf.Clamp01(_fadeElapsed / _fadeTime) : 1f;
            _volume = Mathf.Lerp(_fadeFrom, _fadeTo, k);
            _fading = k < 1f;
            RefreshVolume();
        }
    }
}
