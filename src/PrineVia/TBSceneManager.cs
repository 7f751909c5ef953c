using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrineVia {
	/// <summary>
	/// Super manager for scene changes. Subscribers hear OnExitScene when a change starts and
	/// OnEnterNewScene when the next scene's rig has started it (through TBManagers).
	/// </summary>
	public class TBSceneManager : MonoBehaviour {
		public event Action OnEnterNewScene;
		public event Action<float> OnExitScene;

		private const string SplashSceneName = "Splash";

		private bool _changingScene;

		/// <summary>
		/// Leaves the current scene over time seconds (real time, so it also works from a pause)
		/// and loads sceneFile. newGame is the caller's note that the scene starts a new game;
		/// fade false skips the fade to black.
		/// </summary>
		public void ChangeScene(string sceneFile, float time, bool newGame = false, bool fade = true) {
			// A change asked for while one is under way is ignored.
			if (_changingScene) {
				return;
			}
			_changingScene = true;
			StartCoroutine(ChangeSceneRoutine(sceneFile, time, fade));
		}

		private IEnumerator ChangeSceneRoutine(string sceneFile, float time, bool fade) {
			if (OnExitScene != null) {
				OnExitScene(time);
			}
			if (fade) {
				TBFade.FadeOut(time);
			}
			yield return new WaitForSecondsRealtime(time);
			Time.timeScale = 1f;
			TBGameStateManager.ChangeState(TBGameState.InGame);
			SceneManager.LoadScene(sceneFile);
			_changingScene = false;
		}

		/// <summary>
		/// Called by TBManagers when the next scene's rig brings its duplicate.
		/// </summary>
		public void OnNewLevelStart() {
			if (OnEnterNewScene != null) {
				OnEnterNewScene();
			}
		}

		public bool IsSplashScreen() {
			return SceneManager.GetActiveScene().name == SplashSceneName;
		}
	}
}
