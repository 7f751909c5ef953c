/*
 * Plays its child ScriptedActionGroups one after another in child order, skipping inactive ones.
 * The first Play starts the routine; later calls ask to skip the current group, which succeeds
 * only for interruptable groups. PlayRoutine steps each group's enumerator itself, so setting
 * _terminateNestedRoutine can abandon a group mid-play.
 */
using UnityEngine;
using System.Collections;

public class ScriptedSequence : MonoBehaviour {

	[EasyEditor.Message (messageType = EasyEditor.MessageType.Warning, text = "If set to true, the sequence will automatically populate the character targets for all CharacterScriptedAction objects in this sequence.", method = "IsNotSingleCharacterSequence")]
	public bool singleCharacterSequence;
	[EasyEditor.Visibility ("singleCharacterSequence", true)]
	public NPCController npcCharacter;

	public bool playOnSceneStart;

	ScriptedActionGroup[] _sequence;
	int _index;
	IEnumerator _currentGroupRoutine;
	bool _terminateNestedRoutine;
	bool _triggered;
	bool _complete;

	void Awake () {
		gameObject.isStatic = true;
		InitSequenceArray ();

		// Runs in Awake so the character reaches every CharacterScriptedAction before their Start
		// resolves AI components from it.
		if (singleCharacterSequence) {
			if (npcCharacter != null) {
				ApplySingleCharacterSettings ();
			}
		}
	}

	void Start () {
		if (playOnSceneStart) {
			Play (0);
		}
	}

	void InitSequenceArray () {
		// Indexes children by sibling order, so reordering children reorders playback.
		_sequence = new ScriptedActionGroup[transform.childCount];
		for (int i = 0; i < _sequence.Length; i++) {
			_sequence [i] = transform.GetChild (i).GetComponent <ScriptedActionGroup> ();
		}
	}

	public void Play (float delay) {
		// A finished sequence ignores further Play calls.
		if (_complete) {
			return;
		}

		if (!_triggered) {
			_triggered = true;
			StartCoroutine (PlayRoutine (delay));
		} else {
			PlayNextActionGroup ();
		}
	}

	IEnumerator PlayRoutine (float delay) {
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}

		while (_index < _sequence.Length) {
			if (_sequence [_index].gameObject.activeInHierarchy) {
				_currentGroupRoutine = _sequence [_index].PlayGroup ();
				_terminateNestedRoutine = false;
				// Advancing the group's enumerator by hand lets the loop stop between frames once
				// PlayNextActionGroup raises the flag.
				while (!_terminateNestedRoutine && _currentGroupRoutine.MoveNext ()) {
					yield return _currentGroupRoutine.Current;
				}

				StopCoroutine (_currentGroupRoutine);
			}

			_index++;
		}

		_complete = true;
	}

	public void PlayNextActionGroup () {
		// Non-interruptable groups are retried every 0.25 s until the sequence advances; once all
		// groups finish there is nothing left to skip.
		if (_complete) {
			return;
		}
		if (_sequence [_index].interruptable) {
			_sequence [_index].StopGroup ();
			_terminateNestedRoutine = true;
		} else {
			Invoke ("PlayNextActionGroup", 0.25f);
		}
	}

	public void PlayNextActionGroupConditionally (Condition condition) {
		// A null condition still advances the sequence and logs an error to steer callers to the
		// plain method.
		if (condition == null) {
			PlayNextActionGroup ();
			Debug.LogError ("Condition parameter was null. Consider using PlayNextActionGroup () instead.");
			return;
		}

		if (condition.IsMet ()) {
			PlayNextActionGroup ();
		}
	}

	void ApplySingleCharacterSettings () {
		CharacterScriptedAction[] actions = GetComponentsInChildren<CharacterScriptedAction> ();
		for (int i = 0; i < actions.Length; i++) {
			actions [i].npcCharacter = npcCharacter;
		}
	}

	bool IsNotSingleCharacterSequence () {
		return !singleCharacterSequence;
	}

	[EasyEditor.Inspector]
	public void DebugPlay () {
		// Guarded so the inspector button does nothing outside play mode.
		if (Application.isPlaying) {
			Play (0);
		}
	}
}
