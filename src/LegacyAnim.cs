/*
 * Plays clips through a legacy Animation component found in the children. Clips are registered
 * under configured names and speeds, and named groups of those names are built for random or
 * sequential playback. Awake builds both lookup tables, so every play call depends on it having
 * run first. Start plays an optional starting clip. The random-group coroutines poll every frame
 * and start another clip whenever nothing is playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class LegacyAnim : MonoBehaviour {
	[Serializable]
	public class AnimationDef
	{
		public string animName;

		public AnimationClip animClip;

		public float animSpeed = 1f;
	}

	[Serializable]
	public struct AnimGroup
	{
		public string groupName;

		public string[] anims;
	}

	public AnimationDef[] animationDefs;

	public AnimGroup[] animationGroups;

	public string startingAnim = string.Empty;

	protected Animation _AnimationComponent;

	protected Dictionary<string, AnimationClip> _animations = new Dictionary<string, AnimationClip>();

	protected Dictionary<string, string[]> _animationGroups = new Dictionary<string, string[]>();

	protected virtual void Awake()
	{
		_AnimationComponent = GetComponentInChildren<Animation>();
		// Animation is skipped while the renderers are not visible.
		_AnimationComponent.cullingType = AnimationCullingType.BasedOnRenderers;
		InitAnimations();
	}

	protected virtual void Start()
	{
		if (!string.IsNullOrEmpty(startingAnim))
		{
			PlayAnimation(startingAnim);
		}
	}

	private void InitAnimations()
	{
		for (int i = 0; i < animationDefs.Length; i++)
		{
			// Any clip already on the component under the asset's own name is removed before the
			// clip is added under its configured name.
			if (_AnimationComponent.GetClip(animationDefs[i].animClip.name) != null)
			{
				_AnimationComponent.RemoveClip(animationDefs[i].animClip.name);
			}
			// Dictionary.Add throws on a duplicate animName, and also on a duplicate groupName in
			// the loop below.
			_animations.Add(animationDefs[i].animName, animationDefs[i].animClip);
			_AnimationComponent.AddClip(animationDefs[i].animClip, animationDefs[i].animName);
			_AnimationComponent[animationDefs[i].animName].speed = animationDefs[i].animSpeed;
		}
		for (int i = 0; i < animationGroups.Length; i++)
		{
			_animationGroups.Add(animationGroups[i].groupName, animationGroups[i].anims);
		}
	}

	public void PlayAnimation(string animationName)
	{
		_AnimationComponent.CrossFade(animationName, 0.2f);
	}

	protected void PlayRandomAnimationFromGroup(string groupName)
	{
		// Random.Range with ints excludes the upper bound, so every member of the group can be
		// picked; an unknown group name throws KeyNotFoundException.
		PlayAnimation(_animationGroups[groupName][UnityEngine.Random.Range(0, _animationGroups[groupName].Length)]);
	}

	protected void PlayRandomAnimationFromGroupForDuration(string groupName, float duration)
	{
		StartCoroutine(PlayRandomAnimationFromGroupRoutine(groupName, duration));
	}

	private IEnumerator PlayRandomAnimationFromGroupRoutine(string groupName, float duration)
	{
		float startTime = Time.time;
		float endTime = startTime + duration;
		// A clip started just before endTime still plays to its end after the loop stops.
		while (Time.time < endTime)
		{
			if (!_AnimationComponent.isPlaying)
			{
				PlayRandomAnimationFromGroup(groupName);
			}
			yield return null;
		}
	}

	protected IEnumerator PlayRandomAnimationFromGroupLoop(string groupName, float delay = 0f)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		PlayRandomAnimationFromGroup(groupName);
		bool play = true;
		// Runs until the coroutine is stopped, so the caller must keep the Coroutine that
		// StartCoroutine returns in order to end it.
		while (play)
		{
			if (!_AnimationComponent.isPlaying)
			{
				PlayRandomAnimationFromGroup(groupName);
			}
			yield return null;
		}
	}

	protected void PlayGroupAsSequence(string groupName, bool queueGroup)
	{
		string[] groupAnims = _animationGroups[groupName];
		if (queueGroup)
		{
			// In queued mode every clip waits behind whatever is playing, and each one starts
			// after the one before it completes.
			for (int i = 0; i < groupAnims.Length; i++)
			{
				_AnimationComponent.CrossFadeQueued(groupAnims[i], 0.2f, QueueMode.CompleteOthers);
			}
			return;
		}
		// In immediate mode the first clip starts at once and the rest queue behind it; an empty
		// group throws at index 0.
		_AnimationComponent.Stop();
		_AnimationComponent.Play(groupAnims[0]);
		for (int i = 1; i < groupAnims.Length; i++)
		{
			_AnimationComponent.CrossFadeQueued(groupAnims[i], 0.2f, QueueMode.CompleteOthers);
		}
	}

	public void PlayGroupAsSequenceNoQueue(string groupName)
	{
		PlayGroupAsSequence(groupName, false);
	}

	public void PlayGroupAsSequenceQueued(string groupName)
	{
		PlayGroupAsSequence(groupName, true);
	}
}
