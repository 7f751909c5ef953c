/*
 * Runs one non-character step in a scripted sequence: after the inherited delay it plays a
 * MasterAudio sound, waits, invokes a UnityEvent, or spawns a PoolBoss object, as chosen by
 * actionType. Each nested settings class is read only by its own branch of PlayAction. The time
 * that branch yields decides how long the enclosing group waits for this action.
 */
using UnityEngine;
using System;
using System.Collections;

public class GenericScriptedAction : ScriptedAction {

	public enum ActionType {
		PlaySound,
		Wait,
		EventTrigger,
		SpawnObject
	}

	[Serializable]
	public class Wait {
		[EasyEditor.Message (text = "If value is less than zero, the action will wait indefinitely until otherwise triggered.")]
		public float waitDuration;
	}

	[Serializable]
	public class PlaySound {
		[Header ("Sound")]
		public string soundName;
		public Transform location;
		public bool waitForSoundToFinish;

		/// <summary>
		/// followLocation makes the sound track the transform as it moves; otherwise the sound is
		/// placed once, and localPositionOffset is applied only when not waiting for the sound to
		/// finish.
		/// </summary>
		public bool followLocation = true;
		[EasyEditor.Visibility ("followLocation", false)]
		public Vector3 localPositionOffset = Vector3.zero;

		[Header ("Tuning")]
		[Range (0, 1)]
		public float volumePercentage = 1;
		[EasyEditor.Visibility ("waitForSoundToFinish", false)]
		[Tooltip ("The amount of time this action takes up in the sequence. Generally leave this as default.")]
		public float soundDuration = -1;
	}

	[Serializable]
	public class EventTrigger {
		[Tooltip ("Set to true if you want the event to take up a certain amount of time in the sequence.")]
		public bool eventHasDuration;
		[Serializable] public class TriggerEvent:UnityEngine.Events.UnityEvent {}
		public TriggerEvent OnActionPlayed;
		[EasyEditor.Visibility ("eventHasDuration", true)]
		[EasyEditor.Message (text = "The Event Duration will determine how much time this action takes up in the sequence so other actions can properly wait for this one to complete.")]
		public float eventDuration = 1;
	}

	[Serializable]
	public class SpawnObject {
		[Tooltip ("How long the action takes in the sequence.")]
		public float duration;
		[Header ("Object")]
		public bool useObjectName = true;
		[EasyEditor.Visibility ("useObjectName", true)]
		[EasyEditor.Message (text = "Object must be set up in Pool Boss to work properly.", messageType = EasyEditor.MessageType.Warning)]
		public string objectToSpawnName;
		[EasyEditor.Visibility ("useObjectName", false)]
		[EasyEditor.Message (text = "Object must be set up in Pool Boss to work properly.", messageType = EasyEditor.MessageType.Warning)]
		public GameObject objectToSpawn;

		[Header ("Positioning")]
		public Transform spawnLocation;
		public bool makeChildOfSpawnLocation;
		public Vector3 localPositionOffset;
		public bool matchSpawnLocationRotation = true;
		[EasyEditor.Visibility ("matchSpawnLocationRotation", true)]
		public Vector3 localRotationOffset;
		[EasyEditor.Visibility ("matchSpawnLocationRotation", false)]
		public Vector3 worldRotation;

		/// <summary>
		/// Picks the pool item's name from the string or from the referenced object's name,
		/// according to useObjectName.
		/// </summary>
		public string GetObjectName () {
			if (useObjectName) {
				return objectToSpawnName;
			} else {
				return objectToSpawn.name;
			}
		}
	}

	/// <summary>
	/// Newly added components start as EventTrigger.
	/// </summary>
	public ActionType actionType = ActionType.EventTrigger;
	[EasyEditor.Inspector (group = "Wait Settings", rendererType = "InlineClassRenderer")]
	public Wait wait;
	[EasyEditor.Inspector (group = "Play Sound Settings", rendererType = "InlineClassRenderer")]
	public PlaySound playSound;
	[EasyEditor.Inspector (group = "Event Trigger Settings", rendererType = "InlineClassRenderer")]
	public EventTrigger eventTrigger;
	[EasyEditor.Inspector (group = "Spawn Object Settings", rendererType = "InlineClassRenderer")]
	public SpawnObject spawnObject;

	bool _stopped;

	public override IEnumerator PlayAction () {
		yield return new WaitForSeconds (delay);
		switch (actionType) {
			case ActionType.PlaySound:
				if (playSound.followLocation) {
					if (playSound.waitForSoundToFinish) {
						// Yielding on the started coroutine holds this action until the sound
						// finishes, so the group waits too.
						yield return StartCoroutine (DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndWaitUntilFinished (playSound.soundName, playSound.location, playSound.volumePercentage, null, 0f, null, null));
					} else {
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform (playSound.soundName, playSound.location, playSound.volumePercentage, null, 0f, null, false, false);
					}
				} else {
					if (playSound.waitForSoundToFinish) {
						yield return StartCoroutine (DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndWaitUntilFinished (playSound.soundName, playSound.location, playSound.volumePercentage, null, 0f, null, null));
					} else {
						// TransformDirection rotates the offset into world space without scaling:
						// for a location turned 90° about Y, an offset of (0, 0, 1) becomes (1, 0,
						// 0).
						DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3 (playSound.soundName, playSound.location.position + playSound.location.TransformDirection (playSound.localPositionOffset), playSound.volumePercentage, null, 0f, null);
					}
				}
				break;
			case ActionType.Wait:
				if (wait.waitDuration >= 0) {
					yield return new WaitForSeconds (wait.waitDuration);
				} else {
					// A negative waitDuration never completes on its own.
					while (true) {
						yield return null;
					}
				}
				break;
			case ActionType.EventTrigger:
				// Listeners run synchronously before any duration wait begins.
				if (eventTrigger.OnActionPlayed != null) {
					eventTrigger.OnActionPlayed.Invoke ();
				}

				// With eventHasDuration set and a negative eventDuration nothing is yielded, so
				// the action ends in the same frame; without a duration it lasts one frame.
				if (eventTrigger.eventHasDuration) {
					if (eventTrigger.eventDuration >= 0) {
						yield return new WaitForSeconds (eventTrigger.eventDuration);
					}
				} else {
					yield return null;
				}

				break;
			case ActionType.SpawnObject:
				if (spawnObject.makeChildOfSpawnLocation) {
					// With makeChildOfSpawnLocation the object is parented to spawnLocation. Both
					// calls use the same position (offset rotated into the location's frame) and
					// the same rotation (location rotation times the local offset, or the fixed
					// worldRotation).
					PoolBoss.Spawn (spawnObject.GetObjectName (), spawnObject.spawnLocation.position + spawnObject.spawnLocation.TransformDirection (spawnObject.localPositionOffset), spawnObject.matchSpawnLocationRotation ? spawnObject.spawnLocation.rotation * Quaternion.Euler (spawnObject.localRotationOffset) : Quaternion.Euler (spawnObject.worldRotation), spawnObject.spawnLocation);
				} else {
					PoolBoss.SpawnInPool (spawnObject.GetObjectName (), spawnObject.spawnLocation.position + spawnObject.spawnLocation.TransformDirection (spawnObject.localPositionOffset), spawnObject.matchSpawnLocationRotation ? spawnObject.spawnLocation.rotation * Quaternion.Euler (spawnObject.localRotationOffset) : Quaternion.Euler (spawnObject.worldRotation));
				}
				// A duration of zero or less still yields one frame before the action ends.
				if (spawnObject.duration > 0) {
					yield return new WaitForSeconds (spawnObject.duration);
				} else {
					yield return null;
				}
				
				break;
			default:
				yield return null;
				break;
		}
	}

	/// <summary>
	/// The cyan sphere marks the spawn point computed as in PlayAction, so offsets can be tuned in
	/// the editor.
	/// </summary>
	void OnDrawGizmosSelected () {
		switch (actionType) {
			case ActionType.SpawnObject:
				if (spawnObject.spawnLocation != null) {
					Gizmos.color = Color.cyan;
					Gizmos.DrawSphere (spawnObject.spawnLocation.position + spawnObject.spawnLocation.TransformDirection (spawnObject.localPositionOffset), 0.2f);
				}
				break;
			default:
				break;
		}
	}
}
