/*
 * Runs one scripted step for an NPC. Depending on actionType, it walks the character to a point,
 * plays a chain of animator states, switches on a preset or reconfigured AI behaviour, or toggles
 * the character's GameObject. Start first resolves the AI component or state hashes the chosen
 * type needs. PlayAction then waits out the inherited delay, optionally teleports and activates
 * the character, and runs the chosen branch as a coroutine. Several branches finish only when an
 * AI raises AIDisabled, which the nested SpecificAI, MoveToPoint and ConfigAI helpers record by
 * clearing their own pathing flag.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterScriptedAction : ScriptedAction {

	public enum ActionType {
		MoveToPoint,
		PlayAnimationSequence,
		EnableSpecificAI,
		EnableConfigurableAI,
		ToggleCharacter
	}

	public enum ToggleState {
		Enable,
		Disable
	}

	public enum AIType {
		Wander,
		Patrol,
		Follow
	}

	[Serializable]
	public class SpecificAI {

		public BaseNPCAI ai;

		/// <summary>
		/// Set true when waiting begins and cleared by OnAIDisabled; PlayAction polls it every
		/// frame to learn when the AI has stopped.
		/// </summary>
		bool _pathing;
		/// <summary>
		/// When true, the step lasts until the AI disables itself and aiEnableDuration is not read.
		/// </summary>
		public bool untilPathEnd = true;
		[EasyEditor.Message (text = "How long to keep this AI behavior active. If this value is less than zero, the character will stay in this state indefinitely.")]
		[EasyEditor.Visibility ("untilPathEnd", false)]
		public float aiEnableDuration = 1;

		public void SetPathing (bool val) {
			_pathing = val;
		}
		
		public bool IsPathing () {
			return _pathing;
		}
		
		/// <summary>
		/// Subscribed to the AI's AIDisabled event only while PlayAction is waiting on this helper.
		/// </summary>
		public void OnAIDisabled () {
			SetPathing (false);
		}
	}

	[Serializable]
	public class MoveToPoint {

		[Tooltip ("We us a generic Patrol AI object to make the character path to a position. At runtime, the AI's destination is overrided by destinationLocation.")]
		[HideInInspector]
		public NPCPatrolAIGeneric genericPatrolAI;
		public Transform destinationLocation;

		bool _pathing;

		public void SetPathing (bool val) {
			_pathing = val;
		}

		public bool IsPathing () {
			return _pathing;
		}
		
		public void OnAIDisabled () {
			SetPathing (false);
		}

		/// <summary>
		/// Called from Start with the patrol component found under the character; PlayAction
		/// overwrites that component's checkpoints with the single destination on each attempt.
		/// </summary>
		public void Init (NPCPatrolAIGeneric ai) {
			genericPatrolAI = ai;
		}
	}

	/// <summary>
	/// Must be set by the time Start runs. ScriptedSequence fills it in its Awake for
	/// single-character sequences, and Awake of scene objects runs before any Start.
	/// </summary>
	[EasyEditor.Comment ("NPC Character does not need to be defined if this is a single-character sequence.")]
	public NPCController npcCharacter;
	public ActionType actionType;
	[EasyEditor.Visibility ("actionType", ActionType.ToggleCharacter)]
	public ToggleState toggleState;
	/// <summary>
	/// When true, PlayAction copies startingLocation's position and rotation onto the character
	/// before activating it; startingLocation is read only in that case.
	/// </summary>
	public bool teleportToStartingLocation;
	[EasyEditor.Visibility ("teleportToStartingLocation", true)]
	public Transform startingLocation;
	[EasyEditor.Inspector (group = "Specific AI Settings", rendererType = "InlineClassRenderer")]
	public SpecificAI specificAI;
	[EasyEditor.Inspector (group = "Configurable AI Settings", rendererType = "InlineClassRenderer")]
	public ConfigAI configAI;
	[EasyEditor.Inspector (group = "Move To Point Settings", rendererType = "InlineClassRenderer")]
	public MoveToPoint moveToPoint;
	[EasyEditor.Inspector (group = "Play Animation Sequence Settings", rendererType = "InlineClassRenderer")]
	public PlayAnimationSequence playAnimation;

	/// <summary>
	/// Hash of the animator trigger used to cut a running state short, computed once and shared by
	/// Play, StopAction and ResetInterruptTrigger.
	/// </summary>
	int _interruptTrigger = Animator.StringToHash ("interruptTrigger");

	/// <summary>
	/// Resolves per-type dependencies before any PlayAction, passing true so AI components on
	/// inactive children are found too. ConfigAI.Init casts to the concrete class matching aiType,
	/// so the lookup here and that cast must name the same type.
	/// </summary>
	void Start () {
		switch (actionType) {
			case ActionType.MoveToPoint:
				moveToPoint.Init (npcCharacter.GetComponentInChildren<NPCPatrolAIGeneric> (true));
				break;
			case ActionType.EnableConfigurableAI:
				switch (configAI.aiType) {
					case AIType.Follow:
						configAI.Init (npcCharacter.GetComponentInChildren<NPCFollowAIGeneric> (true));
						break;
					case AIType.Patrol:
						configAI.Init (npcCharacter.GetComponentInChildren<NPCPatrolAIGeneric> (true));
						break;
					case AIType.Wander:
						configAI.Init (npcCharacter.GetComponentInChildren<NPCWanderAIGeneric> (true));
						break;
					default:
						break;
				}
				break;
			case ActionType.PlayAnimationSequence:
				playAnimation.Init ();
				break;
			default:
				break;
		}
	}

	public override IEnumerator PlayAction () {
		// delay comes from ScriptedAction; this step's own timing begins only after it.
		yield return new WaitForSeconds (delay);
		if (teleportToStartingLocation) {
			npcCharacter.transform.position = startingLocation.position;
			npcCharacter.transform.rotation = startingLocation.rotation;
		}

		// Activates the character for every action type, so a ToggleCharacter set to Disable first
		// enables the object and then switches it off in the same frame.
		npcCharacter.gameObject.SetActive (true);

		switch (actionType) {
			case ActionType.MoveToPoint:
				bool reachedPoint = false;
				// Each attempt clears the controller's destination transform, turns the patrol AI
				// into a one-checkpoint route to destinationLocation, enables it, and waits for
				// AIDisabled to clear the pathing flag.
				while (!reachedPoint) {
					npcCharacter.ClearDestinationTransform ();
					moveToPoint.genericPatrolAI.checkpoint = new Transform[]{ moveToPoint.destinationLocation };
					moveToPoint.genericPatrolAI.ResetCheckpointCount ();
					npcCharacter.EnableAI (moveToPoint.genericPatrolAI);
					moveToPoint.genericPatrolAI.AIDisabled += moveToPoint.OnAIDisabled;
					moveToPoint.SetPathing (true);
					while (moveToPoint.IsPathing ()) {
						yield return null;
					}

					// Arrival is judged by the distance between the two positions' xz()
					// projections, with a 0.5 tolerance. Stopping 0.3 away ends the loop; stopping
					// 0.8 away logs a warning, waits one second and repeats the attempt.
					if (Vector2.Distance (npcCharacter.transform.position.xz (), moveToPoint.destinationLocation.position.xz ()) < 0.5f) {
						reachedPoint = true;
					} else {
						Debug.LogWarning ("Failed to reach destination " + moveToPoint.destinationLocation.gameObject.name + " Trying again!");
						yield return new WaitForSeconds (1);
					}
				}

				moveToPoint.genericPatrolAI.AIDisabled -= moveToPoint.OnAIDisabled;
				break;
			case ActionType.PlayAnimationSequence:
				// Runs the sequence inline, so this action ends only when Play finishes.
				yield return playAnimation.Play (npcCharacter.animator, _interruptTrigger);
				break;
			case ActionType.EnableSpecificAI:
				npcCharacter.ClearDestinationTransform ();
				npcCharacter.EnableAI (specificAI.ai);
				// With untilPathEnd the action waits for the AI to raise AIDisabled; otherwise it
				// runs for aiEnableDuration seconds and then disables the AI itself.
				if (specificAI.untilPathEnd) {
					specificAI.ai.AIDisabled += specificAI.OnAIDisabled;
					specificAI.SetPathing (true);
					while (specificAI.IsPathing ()) {
						yield return null;
					}

					specificAI.ai.AIDisabled -= specificAI.OnAIDisabled;
				} else {
					if (specificAI.aiEnableDuration >= 0) {
						yield return new WaitForSeconds (specificAI.aiEnableDuration);
						specificAI.ai.Disable ();
					} else {
						// A negative duration leaves the AI active, and this coroutine never
						// finishes on its own.
						while (true) {
							yield return null;
						}
					}
				}

				break;
			case ActionType.EnableConfigurableAI:
				npcCharacter.ClearDestinationTransform ();
				// Pushes the inspector settings into the cached concrete AI before enabling it.
				// ConfigBaseAI then applies the shared wait-time settings through the base-class
				// reference set in Init.
				switch (configAI.aiType) {
					case AIType.Follow:
						configAI.ConfigFollowAI ();
						break;
					case AIType.Patrol:
						configAI.ConfigPatrolAI ();
						break;
					case AIType.Wander:
						configAI.ConfigWanderAI ();
						break;
					default:
						break;
				}

				configAI.ConfigBaseAI ();
				npcCharacter.EnableAI (configAI.baseAI);
				if (configAI.untilPathEnd) {
					configAI.baseAI.AIDisabled += configAI.OnAIDisabled;
					configAI.SetPathing (true);
					while (configAI.IsPathing ()) {
						yield return null;
					}

					configAI.baseAI.AIDisabled -= configAI.OnAIDisabled;
				} else {
					if (configAI.aiEnableDuration >= 0) {
						yield return new WaitForSeconds (configAI.aiEnableDuration);
						configAI.baseAI.Disable ();
					} else {
						while (true) {
							yield return null;
						}
					}
				}

				break;
			case ActionType.ToggleCharacter:
				// Runs after the unconditional activation above, so only Disable actually changes
				// the character's state.
				npcCharacter.gameObject.SetActive (toggleState == ToggleState.Enable);
				break;
			default:
				yield return null;
				break;
		}
	}
	
	public override void StopAction () {
		Debug.Log ("Action stopped");
		// The interrupt trigger is sent only for animation steps that opted into group
		// interruption; otherwise the running state continues until the next animation replaces
		// it.
		if (actionType == ActionType.PlayAnimationSequence) {
			if (playAnimation.interruptAnimationWithGroup) {
				npcCharacter.animator.SetTrigger (_interruptTrigger);
			}
		}

		base.StopAction ();

		// Animator triggers stay set until a transition consumes them, so the trigger is cleared
		// after 0.25 s to keep it from cutting a later animation short.
		Invoke ("ResetInterruptTrigger", 0.25f);
	}

	void ResetInterruptTrigger () {
		npcCharacter.animator.ResetTrigger (_interruptTrigger);
	}

	/// <summary>
	/// Editor-only drawing, shown while this object is selected, of a configurable Patrol route or
	/// Wander area.
	/// </summary>
	void OnDrawGizmosSelected () {
		switch (actionType) {
			case ActionType.EnableConfigurableAI:
				switch (configAI.aiType) {
					case AIType.Patrol:
						if (configAI.checkpoints.Length < 1) {
							return;
						}

						Gizmos.color = Color.yellow;
						// Draws a sphere at each checkpoint from index 1 on, and a line from each
						// checkpoint to the previous one, skipping null entries.
						for (int i = 1; i < configAI.checkpoints.Length; i++) {
							if (configAI.checkpoints [i] != null) {
								Gizmos.DrawSphere (configAI.checkpoints [i].transform.position, 0.25f);
							}
							if (configAI.checkpoints [i - 1] != null && configAI.checkpoints [i] != null) {
								Gizmos.DrawLine (configAI.checkpoints [i - 1].position, configAI.checkpoints [i].position);
							}
						}

						// For a looping patrol with more than two checkpoints, a closing segment
						// from the last checkpoint back to the first shows the wrap-around.
						if (configAI.pathEndReaction == NPCPatrolAI.reactionEnum.loop && configAI.checkpoints.Length > 2 && configAI.checkpoints [configAI.checkpoints.Length - 1] != null && configAI.checkpoints [0] != null) {
							Gizmos.DrawLine (configAI.checkpoints [configAI.checkpoints.Length - 1].position, configAI.checkpoints [0].position);
						}
						break;
					case AIType.Wander:
						if (!configAI.wanderTarget) {
							return;
						}

						Gizmos.color = Color.yellow;
						// The wire sphere marks the wander radius around wanderTarget; the small
						// solid sphere marks the target itself.
						Gizmos.DrawWireSphere (configAI.wanderTarget.position, configAI.wanderRadius);
						Gizmos.color = Color.green;
						Gizmos.DrawSphere (configAI.wanderTarget.position, 0.25f);
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Ordered list of animator states, also used by KidScriptedAction. Init must run before Play
	/// so every AnimDef holds its state hash.
	/// </summary>
	[Serializable]
	public class PlayAnimationSequence {

		[Serializable]
		public class AnimDef {
			public string animationStateName;
			[Tooltip("If true, the system will skip any animation blending.")]
			public bool playInstantly;
			public bool loop;

			int _stateHash;
			public int stateHash {
				get { return _stateHash; }
			}

			[EasyEditor.Visibility ("loop", true)]
			[Tooltip ("Set this parameter to a negative value to loop indefinitely.")]
			public float loopDuration = 1;

			/// <summary>
			/// Hashes the state name once; stateHash stays zero until this runs.
			/// </summary>
			public void Init () {
				_stateHash = Animator.StringToHash (animationStateName);
			}
		}

		public AnimDef[] animations;

		int[] _stateHash;

		[Tooltip ("If the Scripted Action Group is interruptable and this value is set to true, the animation will get interrupted if the group is. Otherwise, it will be interrupted by the next animation called in the sequence.")]
		public bool interruptAnimationWithGroup = true;

		public void Init () {
			for (int i = 0; i < animations.Length; i++) {
				animations [i].Init ();
			}
		}

		/// <summary>
		/// Plays the states in turn on the animator; interruptTrigger ends a timed loop.
		/// </summary>
		public IEnumerator Play (Animator animator, int interruptTrigger) {
			// Each entry crossfades on layer 0 (0.1 s when playInstantly, otherwise 0.25 s) and
			// waits 0.25 s for the transition to take hold. It then reads the clip from the
			// current state or, if that list is still empty, from the next state.
			for (int i = 0; i < animations.Length; i++) {
				if (animations [i].playInstantly) {
					animator.CrossFade (animations [i].stateHash, 0.1f, 0);
				} else {
					animator.CrossFade (animations [i].stateHash, 0.25f, 0);
				}

				yield return new WaitForSeconds (0.25f);
				AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo (0);
				if (clipInfos.Length == 0) {
					clipInfos = animator.GetNextAnimatorClipInfo (0);
				}

				if (animations [i].loop) {
					// A positive loopDuration holds the state that long and then sets the
					// interrupt trigger. Zero or negative holds it forever, so only an outside
					// stop ends the sequence.
					if (animations [i].loopDuration > 0) {
						yield return new WaitForSeconds (animations [i].loopDuration);
						animator.SetTrigger (interruptTrigger);
					} else {
						while (true) {
							yield return null;
						}
					}
				} else {
					// Subtracting 0.4 s lets the next crossfade begin before the clip ends: a 2 s
					// clip waits 0.25 + 1.6 = 1.85 s in total.
					yield return new WaitForSeconds (clipInfos [0].clip.length - 0.4f);
				}
			}

			yield return null;
			// Clears any interrupt trigger left set by the last timed loop so it cannot fire on a
			// later state.
			animator.ResetTrigger (interruptTrigger);
		}
	}

	/// <summary>
	/// Settings for a behaviour configured at runtime. Start must call Init with the AI component
	/// matching aiType before PlayAction calls the Config methods, which write into that component.
	/// </summary>
	[Serializable]
	public class ConfigAI {
		public AIType aiType;

		[EasyEditor.Visibility ("aiType", AIType.Wander)]
		public Transform wanderTarget;
		[EasyEditor.Visibility ("aiType", AIType.Wander)]
		public float wanderRadius = 1;
		NPCWanderAIGeneric _genericWanderAI;

		[EasyEditor.Visibility ("aiType", AIType.Patrol)]
		public Transform[] checkpoints;
		[EasyEditor.Visibility ("aiType", AIType.Patrol)]
		[Tooltip ("The direction of movement along the checkpoints.")]
		public bool forward = true;
		[EasyEditor.Visibility ("aiType", AIType.Patrol)]
		public NPCPatrolAI.reactionEnum pathEndReaction;
		[EasyEditor.Visibility ("aiType", AIType.Patrol)]
		public NPCPatrolAI.reactionEnum blockedReaction;
		NPCPatrolAIGeneric _genericPatrolAI;

		[EasyEditor.Visibility ("aiType", AIType.Follow)]
		public Transform followTarget;
		[EasyEditor.Visibility ("aiType", AIType.Follow)]
		public bool targetKid;
		[EasyEditor.Visibility ("aiType", AIType.Follow)]
		public bool continuous;
		[EasyEditor.Visibility ("aiType", AIType.Follow)]
		public bool disableOnReach;
		[EasyEditor.Visibility ("aiType", AIType.Follow)]
		public bool disableOnBlocked;
		NPCFollowAIGeneric _genericFollowAI;

		/// <summary>
		/// ConfigBaseAI passes only one of waitTime and waitTimeRange to the AI, chosen by
		/// randomizeWaitTime.
		/// </summary>
		public bool randomizeWaitTime;
		[EasyEditor.Visibility ("randomizeWaitTime", false)]
		public float waitTime;
		[EasyEditor.Visibility ("randomizeWaitTime", true)]
		public floatRange waitTimeRange;

		[HideInInspector]
		public BaseNPCAI baseAI;

		bool _pathing;

		/// <summary>
		/// Wander has no path end to wait for; the editor message flags this, and Init enforces it
		/// by clearing the flag.
		/// </summary>
		[EasyEditor.Message (method = "WanderAndUntilPathEnd", messageType = EasyEditor.MessageType.Error, text = "Until Path End must be set to false for AI Type Wander because there is no possible path end.")]
		public bool untilPathEnd = true;
		[EasyEditor.Visibility ("untilPathEnd", false)]
		[EasyEditor.Message (text = "How long to keep this AI behavior active. If this value is less than zero, the character will stay in this state indefinitely.")]
		public float aiEnableDuration = 1;

		public void ConfigWanderAI () {
			_genericWanderAI.target = wanderTarget;
			_genericWanderAI.radius = wanderRadius;
		}

		public void ConfigPatrolAI () {
			_genericPatrolAI.checkpoint = checkpoints;
			_genericPatrolAI.ResetCheckpointCount ();
			_genericPatrolAI.forward = forward;
			_genericPatrolAI.pathEndReaction = pathEndReaction;
			_genericPatrolAI.blockedReaction = blockedReaction;
		}

		public void ConfigFollowAI () {
			_genericFollowAI.target = followTarget;
			_genericFollowAI.targetKid = targetKid;
			_genericFollowAI.continuous = continuous;
			_genericFollowAI.disableOnReach = disableOnReach;
			_genericFollowAI.disableOnBlocked = disableOnBlocked;
		}

		public void ConfigBaseAI () {
			baseAI.randomizeWaitTime = randomizeWaitTime;
			if (randomizeWaitTime) {
				baseAI.waitTimeRange = waitTimeRange;
			} else {
				baseAI.waitTime = waitTime;
			}
		}

		/// <summary>
		/// Casts the found component to the class for aiType, so a mismatched component throws an
		/// InvalidCastException. baseAI keeps the same object for the shared settings and the
		/// AIDisabled event.
		/// </summary>
		public void Init (BaseNPCAI ai) {
			switch (aiType) {
				case CharacterScriptedAction.AIType.Wander:
					untilPathEnd = false;
					_genericWanderAI = (NPCWanderAIGeneric)ai;
					break;
				case CharacterScriptedAction.AIType.Follow:
					_genericFollowAI = (NPCFollowAIGeneric)ai;
					break;
				case CharacterScriptedAction.AIType.Patrol:
					_genericPatrolAI = (NPCPatrolAIGeneric)ai;
					break;
				default:
					break;
			}

			baseAI = ai;
		}

		public void SetPathing (bool val) {
			_pathing = val;
		}

		public bool IsPathing () {
			return _pathing;
		}

		public void OnAIDisabled () {
			SetPathing (false);
		}

		/// <summary>
		/// Checked by the editor message on untilPathEnd to show an error for Wander.
		/// </summary>
		bool WanderAndUntilPathEnd () {
			return aiType == AIType.Wander && untilPathEnd;
		}
	}
}
