using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs every ScriptedAction found under this object at the same time, optionally after a delay,
/// and reports completion once none are still playing.
/// </summary>
public class ScriptedActionGroup : MonoBehaviour {

	public float delay;
	[Tooltip("Can this action be interrupted by PlayNext() being called on this sequence?")]
	public bool interruptable;

	ScriptedAction[] _actions;

	List<ScriptedAction> _playingActions = new List<ScriptedAction> ();
	bool _triggered;
	bool _complete;

	void Awake () {
		// GetComponentsInChildren without true skips inactive children, so disabled children never
		// play.
		_actions = GetComponentsInChildren<ScriptedAction> ();
	}

	IEnumerator PlayAction (ScriptedAction action) {
		_playingActions.Add (action);
		yield return action.StartCoroutine (action.PlayAction ());
		_playingActions.Remove (action);
	}

	/// <summary>
	/// Plays the group. Starts all actions together and completes once every action has finished.
	/// </summary>
	public IEnumerator PlayGroup () {
		_triggered = true;
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		for (int i = 0; i < _actions.Length; i++) {
			StartCoroutine (PlayAction (_actions [i]));
		}

		// If the group has no actions this loop exits at once and the group completes right after
		// the delay.
		while (_playingActions.Count > 0) {
			yield return null;
		}

		_complete = true;
	}

	public void StopGroup () {
		for (int i = 0; i < _actions.Length; i++) {
			_actions [i].StopAction ();
		}

		// Clearing the list lets a still-running PlayGroup leave its wait loop on the next frame.
		_playingActions.Clear ();
		_complete = true;
	}

	public bool IsComplete () {
		return _complete;
	}
}
