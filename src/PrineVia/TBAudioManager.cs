/*
 * Wraps the MasterAudio plugin's static API in a singleton that keeps per-playlist volume presets
 * and a registry of audio actors keyed by instance ID. Initialize finds the MasterAudio object and
 * creates both dictionaries. OnEnterNewScene runs once from Start and again on each scene manager
 * event, and rebuilds one preset per PlaylistController in the scene. The master volume methods
 * work as a set: Update changes the live levels, Save copies them into the player settings, and
 * Reset copies the saved values back.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PrineVia {
    public class TBAudioManager : MonoBehaviour {
        /// <summary>
        /// Set in Awake, so the manager that awoke last is the one other code reaches.
        /// </summary>
        public static TBAudioManager instance;

        private string _lang;

        //SFX setting to enable/disable proximity audio positioning
        private bool _useSpatialization;

        private MasterAudio _masterAudioPrefab;
        private Dictionary<int, TBAudioActor> _actors;
        private List<PlaylistController> _playlists;

        private Dictionary<string, TBPlaylistSettings> _playlistSettings;

        //What song is playing rn?
        public string currentTrackName;

        private void Awake() {
            instance = this;
        }

        private void Start() {
            OnEnterNewScene();
        }

        /// <summary>
        /// Searches only while no MasterAudio is held; Unity reports a destroyed object as null, so
        /// after a scene change removes it the next call searches again and creates fresh
        /// dictionaries. If no MasterAudio is found, the dictionaries are not created and both
        /// scene handlers return early.
        /// </summary>
        private void Initialize() {
            if (_masterAudioPrefab != null) {
                return;
            }

            _masterAudioPrefab = FindObjectOfType<MasterAudio>();

            if (_masterAudioPrefab == null) {
                return;
            }

            _actors = new Dictionary<int, TBAudioActor>();
            _playlistSettings = new Dictionary<string, TBPlaylistSettings>();
        }

        //Setters
        public void ResetLocalizationSettings() {
            _lang = TBGameSettings.playerSettings.languagePrefix;
            MasterAudio.DynamicLanguage = TBGameSettings.playerSettings.languageFull;
        }

        /// <summary>
        /// Changes only the live levels; for example, UpdateMasterVolumeSettings(0.4f, 0.8f)
        /// followed by ResetMasterVolumeSettings puts both levels back to the saved player values.
        /// </summary>
        public void UpdateMasterVolumeSettings(float musicVol = 1.0f, float sfxVol = 1.0f) {
            //Volume of the audio
            MasterAudio.PlaylistMasterVolume = musicVol;
            MasterAudio.MasterVolumeLevel = sfxVol;
        }

        /// <summary>
        /// Reads the live MasterAudio levels, so call it after UpdateMasterVolumeSettings; passing
        /// true also writes settings.json through TBGameSettings.
        /// </summary>
        public void SaveMasterVolumeSettings(bool writeToJSON = false) {
            //In terms of synchronizing the player's settings with the responsive system settings
            TBGameSettings.playerSettings.sfxVolume = MasterAudio.MasterVolumeLevel;
            TBGameSettings.playerSettings.musicVolume = MasterAudio.PlaylistMasterVolume;
            if (writeToJSON) TBGameSettings.SavePlayerSettings();
		}

        public void ResetMasterVolumeSettings() {
            //Reset to the player's prefs
            MasterAudio.MasterVolumeLevel = TBGameSettings.playerSettings.sfxVolume;
            MasterAudio.PlaylistMasterVolume = TBGameSettings.playerSettings.musicVolume;
        }

        //Pure setters
        public void SetPlaylist(string playlistName, string controllerName = "MasterPlaylistController") {
            MasterAudio.ChangePlaylistByName(controllerName, playlistName, true);
        }

        public void StartNextPlaylistTrack(string controllerName = "MasterPlaylistController") {
            MasterAudio.TriggerNextPlaylistClip(controllerName);
        }

        public void StartPlaylistTrackByName(string clipName, string controllerName = "MasterPlaylistController") {
            MasterAudio.TriggerPlaylistClip(controllerName, clipName);
        }

        public void PausePlaylist(bool stop = false, string controllerName = "MasterPlaylistController") {
            if (stop) MasterAudio.StopPlaylist(controllerName);
            else MasterAudio.PausePlaylist(controllerName);
        }

        public void PauseAllPlaylists(bool stop = false) {
            if (stop) MasterAudio.StopAllPlaylists();
            else MasterAudio.PauseAllPlaylists();
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a controller that had no PlaylistController
        /// at the last scene entry and was not added through the four-argument SetPlaylistSettings;
        /// with default presets this fades to 0.5 over half a second.
        /// </summary>
        public void LowerPlaylistVolume(float time = 0.5f, string controllerName = "MasterPlaylistController") {
            MasterAudio.FadePlaylistToVolume(controllerName, _playlistSettings[controllerName].lowVolume, time);
        }

        public void LowerAllPlaylistsVolume(float time = 0.5f) {
            foreach (var s in _playlistSettings.Values) {
                MasterAudio.FadePlaylistToVolume(s.controllerName, s.lowVolume, time);
            }
        }

        public void RestorePlaylistVolume(float time = 0.5f, string controllerName = "MasterPlaylistController") {
            MasterAudio.FadePlaylistToVolume(controllerName, _playlistSettings[controllerName].fullVolume, time);
        }

        public void RestoreAllPlaylistsVolume(float time = 0.5f) {
            foreach (var s in _playlistSettings.Values) {
                MasterAudio.FadePlaylistToVolume(s.controllerName, s.fullVolume, time);
            }
        }

        public void ChangePlaylistVolume(float volume, float time = 0.5f, string controllerName = "MasterPlaylistController") {
            MasterAudio.FadePlaylistToVolume(controllerName, volume, time);
        }

        /// <summary>
        /// Reads and changes no preset, so a later RestoreAllPlaylistsVolume still returns each
        /// playlist to its preset's full volume.
        /// </summary>
        public void ChangeAllPlaylistsVolume(float volume, float time) {
            MasterAudio.FadeAllPlaylistsToVolume(volume, time);
        }

        public TBAudioActor GetActor(int instanceID) {
            // Throws KeyNotFoundException for an ID not registered since the last scene entry,
            // because OnEnterNewScene clears the registry.
            return _actors[instanceID];
        }

        public void RegisterActor(int instanceID, TBAudioActor actor) {
            // Add throws ArgumentException when the ID is already registered.
            _actors.Add(instanceID, actor);
        }

        /// <summary>
        /// Every scene playlist starts with 1.0 full, 0.5 low and a one-element startTimes array;
        /// Add throws ArgumentException if two controllers share a name.
        /// </summary>
        private void InitializePlaylistSettings(string controllerName) {
            TBPlaylistSettings settings = new TBPlaylistSettings();
            settings.controllerName = controllerName;
            settings.fullVolume = 1.0f;
            settings.lowVolume = 0.5f;
            settings.startTimes = new int[1];
            _playlistSettings.Add(controllerName, settings);
        }

        public void SetPlaylistSettings(string controllerName, float fullVolume, float lowVolume) {
            TBPlaylistSettings settings = new TBPlaylistSettings();
            settings.controllerName = controllerName;
            settings.fullVolume = fullVolume; //establish the default main volume for the playlist
            settings.lowVolume = lowVolume; //established the volume that should be set during dialogue.
            // Keeps the existing start times, so an entry for controllerName must already exist or
            // the indexer throws KeyNotFoundException.
            settings.startTimes = _playlistSettings[controllerName].startTimes;
            _playlistSettings.Remove(controllerName);
            _playlistSettings.Add(controllerName, settings);
        }

        /// <summary>
        /// Needs no existing entry, because Remove returns false for a missing key, so this
        /// overload can add presets as well as replace them.
        /// </summary>
        public void SetPlaylistSettings(string controllerName, float fullVolume, float lowVolume, int[] startTimes) {
            TBPlaylistSettings settings = new TBPlaylistSettings();
            settings.controllerName = controllerName;
            settings.fullVolume = fullVolume;
            settings.lowVolume = lowVolume;
            settings.startTimes = startTimes;
            _playlistSettings.Remove(controllerName);
            _playlistSettings.Add(controllerName, settings);
        }

        private void OnPause() {
        }

        private void OnResume() {
        }

        private void OnSystemPause() {
        }

        private void OnSystemResume() {
        }

        /// <summary>
        /// Saved volumes and language are applied first; then every actor and preset is dropped,
        /// including values set through SetPlaylistSettings, and defaults are rebuilt from the
        /// controllers in the new scene.
        /// </summary>
        private void OnEnterNewScene() {
            Initialize();

            if (_masterAudioPrefab == null) {
                return;
            }

            ResetMasterVolumeSettings();
            ResetLocalizationSettings();

            _actors.Clear();
            _playlistSettings.Clear();
            PlaylistController[] controllers = FindObjectsOfType<PlaylistController>();
            for (int i = 0; i < controllers.Length; ++i) {
                InitializePlaylistSettings(controllers[i].ControllerName);
            }
        }

        private void OnExitScene(float t) {
            Initialize();
            if (_masterAudioPrefab == null) {
                return;
            }

            // Fades every playlist to silence over t seconds; nothing here raises the volumes
            // again.
            MasterAudio.FadeAllPlaylistsToVolume(0.0f, t);

        }

        /// <summary>
        /// Uses TBManagers.instance, so that singleton must exist before this component is enabled;
        /// OnDisable removes the same six handlers.
        /// </summary>
        private void OnEnable() {
            TBGameStateManager.OnPause += OnPause;
            TBGameStateManager.OnResume += OnResume;
            TBGameStateManager.OnSystemResume += OnSystemResume;
            TBGameStateManager.OnSystemPause += OnSystemPause;

            TBManagers.instance.SceneManager.OnEnterNewScene += OnEnterNewScene;
            TBManagers.instance.SceneManager.OnExitScene += OnExitScene;
        }

        private void OnDisable() {
            TBGameStateManager.OnPause -= OnPause;
            TBGameStateManager.OnResume -= OnResume;
            TBGameStateManager.OnSystemResume -= OnSystemResume;
            TBGameStateManager.OnSystemPause -= OnSystemPause;

            TBManagers.instance.SceneManager.OnEnterNewScene -= OnEnterNewScene;
            TBManagers.instance.SceneManager.OnExitScene -= OnExitScene;
        }
    }
}
