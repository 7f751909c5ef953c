// Stand-in for Master Audio (Dark Tonic): the MasterAudio API the game calls. It logs every sound it is asked to
// play and keeps the volumes, sound groups (each a child object with variations), group fades, playlists and
// pause state. There is no audio data: a group is made the first time it is played, and a variation without a
// clip ends at once (AudioSource.isPlaying), unless it was set to loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio _instance;

        float _masterVolume = 1f, _playlistMasterVolume = 1f;
        SystemLanguage _dynamicLanguage = SystemLanguage.English;
        readonly Dictionary<string, SoundGroup> _groups = new Dictionary<string, SoundGroup>();

        class SoundGroup
        {
            public Transform trans;
            public float volume = 1f, fadeFrom, fadeTo, fadeTime, fadeElapsed;
            public bool fading;
            public readonly List<SoundGroupVariation> variations = new List<SoundGroupVariation>();
        }

        /// <summary>The scene's MasterAudio; one is made when the scene has none.</summary>
        static MasterAudio Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<MasterAudio>();
                // Master Audio does not create itself and needs its prefab placed in the scene;
                // this stub adds a bare instance instead, so no call ever finds Master Audio
                // missing.
                if (_instance == null) _instance = new GameObject("MasterAudio").AddComponent<MasterAudio>();
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null) _instance = this;
        }

        void Update()
        {
            foreach (var g in _groups.Values)
            {
                if (!g.fading) continue;
                g.fadeElapsed += Time.unscaledDeltaTime;
                float k = g.fadeTime > 0f ? Mathf.Clamp01(g.fadeElapsed / g.fadeTime) : 1f;
                g.volume = Mathf.Lerp(g.fadeFrom, g.fadeTo, k);
                g.fading = k < 1f;
                RefreshGroup(g);
            }
        }

        // --- volumes and language ---

        public static float MasterVolumeLevel
        {
            get => Instance._masterVolume;
            set
            {
                Instance._masterVolume = value;
                foreach (var g in Instance._groups.Values) RefreshGroup(g);
            }
        }

        public static float PlaylistMasterVolume
        {
            get => Instance._playlistMasterVolume;
            set
            {
                Instance._playlistMasterVolume = value;
                foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.RefreshVolume();
            }
        }

        public static SystemLanguage DynamicLanguage
        {
            get => Instance._dynamicLanguage;
            set => Instance._dynamicLanguage = value;
        }

        internal static float GroupVolume(string group) =>
            Instance._groups.TryGetValue(group, out var g) ? g.volume : 1f;

        static void RefreshGroup(SoundGroup g)
        {
            foreach (var v in g.variations) if (v != null) v.RefreshVolume();
        }

        // --- sounds ---

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false) =>
            Instance.Play(sType, volumePercentage, pitch, delaySoundTime, null, null, false);

        /// <summary>
        /// Like PlaySound, this ignores variationName, isChaining and isSingleSubscribedPlay, and a
        /// null pitch becomes 1; Master Audio plays the named variation when one is given and
        /// otherwise keeps the variation's own pitch.
        /// </summary>
        public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false) =>
            Instance.Play(sType, volumePercentage, pitch, delaySoundTime, sourcePosition, null, false);

        public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false) =>
            Instance.Play(sType, volumePercentage, pitch, delaySoundTime, null, sourceTrans, false);

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false) =>
            Instance.Play(sType, volumePercentage, pitch, delaySoundTime, null, sourceTrans, true);

        public static IEnumerator PlaySound3DAtTransformAndWaitUntilFinished(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, Action completedAction = null) =>
            WaitUntilFinished(PlaySound3DAtTransform(sType, sourceTrans, volumePercentage, pitch, delaySoundTime, variationName), completedAction);

        public static IEnumerator PlaySound3DFollowTransformAndWaitUntilFinished(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, Action completedAction = null) =>
            WaitUntilFinished(PlaySound3DFollowTransform(sType, sourceTrans, volumePercentage, pitch, delaySoundTime, variationName), completedAction);

        static IEnumerator WaitUntilFinished(PlaySoundResult result, Action completedAction)
        {
            while (result.ActingVariation != null && result.ActingVariation.IsPlaying) yield return null;
            completedAction?.Invoke();
        }

        PlaySoundResult Play(string sType, float volumePercentage, float? pitch, float delay, Vector3? position, Transform source, bool follow)
        {
            string where = position.HasValue ? " at " + position.Value : source != null ? (follow ? " following " : " at ") + source.name : "";
            Debug.Log("MasterAudio: play '" + sType + "'" + where + (volumePercentage != 1f ? " volume " + volumePercentage : ""));

            SoundGroup g = Group(sType);
            g.variations.RemoveAll(v => v == null);
            // Master Audio plays only the variations set up in the group and adds none at run
            // time; in this stub, a group whose variations are all busy gains a new child
            // variation, so any number of plays can overlap.
            SoundGroupVariation variation = g.variations.Find(v => !v.IsPlaying);
            if (variation == null)
            {
                var go = new GameObject(sType);
                go.transform.SetParent(g.trans, false);
                go.AddComponent<AudioSource>().playOnAwake = false;
                variation = go.AddComponent<SoundGroupVariation>();
                variation.groupName = sType;
                g.variations.Add(variation);
            }
            variation.Play(volumePercentage, pitch ?? 1f, delay, position ?? (source != null ? source.position : transform.position), follow ? source : null);
            return new PlaySoundResult { ActingVariation = variation, SoundPlayed = true };
        }

        SoundGroup Group(string sType)
        {
            if (!_groups.TryGetValue(sType, out var g) || g.trans == null)
            {
                float volume = g != null ? g.volume : 1f;
                g = new SoundGroup { volume = volume, trans = new GameObject(sType).transform };
                g.trans.SetParent(transform, false);
                _groups[sType] = g;
            }
            return g;
        }

        public static void StopAllOfSound(string sType)
        {
            if (!Instance._groups.TryGetValue(sType, out var g)) return;
            foreach (var v in g.variations) if (v != null) v.Stop();
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            SoundGroup g = Instance.Group(sType);
            g.fading = false;
            g.volume = volumeLevel;
            RefreshGroup(g);
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            SoundGroup g = Instance.Group(sType);
            g.fadeFrom = g.volume;
            g.fadeTo = newVolume;
            g.fadeTime = fadeTime;
            g.fadeElapsed = 0f;
            g.fading = true;
            if (fadeTime <= 0f) Instance.Update();
        }

        public static void PauseEverything()
        {
            Debug.Log("MasterAudio: pause everything");
            foreach (var g in Instance._groups.Values)
                foreach (var v in g.variations) if (v != null) v.VarAudio.Pause();
            PauseAllPlaylists();
        }

        public static void UnpauseEverything()
        {
            Debug.Log("MasterAudio: unpause everything");
            foreach (var g in Instance._groups.Values)
                foreach (var v in g.variations) if (v != null) v.VarAudio.UnPause();
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.UnpausePlaylist();
        }

        // --- playlists ---

        /// <summary>The scene's single PlaylistController; logs an error and returns null when there is none or several.</summary>
        public static PlaylistController OnlyPlaylistController
        {
            get
            {
                var all = FindObjectsOfType<PlaylistController>();
                if (all.Length == 1) return all[0];
                Debug.LogError("MasterAudio: " + (all.Length == 0 ? "there is no Playlist Controller in the scene" : "there is more than one Playlist Controller in the scene"));
                return null;
            }
        }

        static PlaylistController Controller(string playlistControllerName)
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>())
                if (pc.ControllerName == playlistControllerName) return pc;
            Debug.LogError("MasterAudio: could not find Playlist Controller '" + playlistControllerName + "'");
            return null;
        }

        public static void ChangePlaylistByName(string playlistControllerName, string playlistName, bool playFirstClip = true) =>
            Controller(playlistControllerName)?.ChangePlaylist(playlistName, playFirstClip);

        public static void TriggerNextPlaylistClip() => OnlyPlaylistController?.PlayNextSong();
        public static void TriggerNextPlaylistClip(string playlistControllerName) => Controller(playlistControllerName)?.PlayNextSong();
        public static void TriggerPlaylistClip(string playlistControllerName, string clipName) => Controller(playlistControllerName)?.TriggerPlaylistClip(clipName);

        public static void PausePlaylist() => OnlyPlaylistController?.PausePlaylist();
        public static void PausePlaylist(string playlistControllerName) => Controller(playlistControllerName)?.PausePlaylist();
        public static void StopPlaylist(string playlistControllerName) => Controller(playlistControllerName)?.StopPlaylist();

        public static void PauseAllPlaylists()
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.PausePlaylist();
        }

        public static void StopAllPlaylists()
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.StopPlaylist();
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime) => OnlyPlaylistController?.FadeToVolume(targetVolume, fadeTime);
        public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime) =>
            Controller(playlistControllerName)?.FadeToVolume(targetVolume, fadeTime);

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.FadeToVolume(targetVolume, fadeTime);
        }
    }

    public class PlaySoundResult
    {
        public bool SoundPlayed { get; set; }
        public SoundGroupVariation ActingVariation { get; set; }
    }
}
