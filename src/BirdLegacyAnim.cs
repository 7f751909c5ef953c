/*
 * Drives a bird's legacy animations from one state value: each public toggle maps true to its
 * state and false to Idle. SetState stops this component's coroutines before starting the new
 * state's animation. Idle picks a wandering or perched loop from the Bird component's canWander
 * flag, which Awake caches.
 */
using UnityEngine;
using System.Collections;

public class BirdLegacyAnim : LegacyAnim 
{
	public enum BirdState
	{
		None,
		Idle,
		Moving,
		Fly,
		Squawk,
		Threaten
	}
	
	private IEnumerator _threatenRoutine;
	private Bird _Bird;
	
	protected override void Awake()
	{
		base.Awake();
		_Bird = GetComponent<Bird>();
	}
	
	public void SetMoving(bool val)
	{
		SetState(val ? BirdState.Moving : BirdState.Idle);
	}
	
	public void Squawk(bool val)
	{
		SetState(val ? BirdState.Squawk : BirdState.Idle);
	}
	
	public void Threaten(bool val)
	{
		SetState(val ? BirdState.Threaten : BirdState.Idle);
	}
	
	public void SetState(BirdState state)
	{
		// Clearing coroutines first keeps at most one idle or threat loop running. Moving, Fly and
		// Squawk start none, so switching to them also ends any loop.
		StopAllCoroutines();
		
		switch(state)
		{
			case BirdState.Idle:
				if (_Bird.canWander)
					StartCoroutine(IdleLoop());
				else
					StartCoroutine(PerchedIdleLoop());
				
				break;
			
			case BirdState.Moving:
				PlayAnimation("walk");
				break;
			
			case BirdState.Fly:
				PlayGroupAsSequence("FlyAway", false);
				break;
			
			case BirdState.Squawk:
				PlayRandomAnimationFromGroup("Squawk");
				break;
			
			case BirdState.Threaten:
				_threatenRoutine = PlayRandomAnimationFromGroupLoop("Threat", Random.Range(0.0f, 0.3f));
				StartCoroutine(_threatenRoutine);
				break;
		}
	}
	
	IEnumerator IdleLoop()
	{
		PlayRandomAnimationFromGroup("Idle");
	
		while(true)
		{
			// Polled once per frame, so a new random clip starts only after the previous one has
			// finished.
			if(!_AnimationComponent.isPlaying)
			{
				PlayRandomAnimationFromGroup("Idle");
			}
			
			yield return null;
		}
	}
	
	IEnumerator PerchedIdleLoop()
	{
		PlayRandomAnimationFromGroup("PerchIdle");
	
		while(true)
		{
			if(!_AnimationComponent.isPlaying)
			{
				PlayRandomAnimationFromGroup("PerchIdle");
			}
			
			yield return null;
		}
	}
}
