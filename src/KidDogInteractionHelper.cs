/*
 * Queues a single kid-and-dog interaction that waits until the kid stops being moved by the
 * navigation arrow, then plays 2.5 seconds later. Once it plays, the dog is cleared as the kid's
 * attention target, and 3.5 seconds later it is restored as the target if nothing else has taken
 * its place.
 */
using UnityEngine;

public class KidDogInteractionHelper : MonoBehaviour {
	public static KidDogInteractionHelper instance;

	private bool _subscribed;

	private bool _shouldPlayDogInteraction;

	private int _targetInteractionIndex;

	private void OnEnable()
	{
		// An interaction still pending gets back the handler that OnDisable removed.
		if (_shouldPlayDogInteraction)
		{
			ReticleKidNavArrow.OnKidMovementEnd += InvokeDogInteraction;
		}
	}

	private void OnDisable()
	{
		if (_shouldPlayDogInteraction)
		{
			ReticleKidNavArrow.OnKidMovementEnd -= InvokeDogInteraction;
		}
	}

	public void QueueDogInteraction(int index)
	{
		// While one interaction is pending, later requests are ignored, so the first index queued
		// is the one that plays.
		if (_shouldPlayDogInteraction)
		{
			return;
		}
		_shouldPlayDogInteraction = true;
		_targetInteractionIndex = index;
		ReticleKidNavArrow.OnKidMovementEnd += InvokeDogInteraction;
	}

	public void CallDogWithAttentionTarget()
	{
		Kid.instance.Anim.GetAudioActor().PlayClip("k_see_dog", false, true, 1f, 1f);
		Kid.instance.Controller.SetAttentionTarget(Dog.instance.transform, true, true);
	}

	private void InvokeDogInteraction()
	{
		if (_shouldPlayDogInteraction)
		{
			Invoke("PlayDogInteraction", 2.5f);
		}
	}

	private void PlayDogInteraction()
	{
		if (_shouldPlayDogInteraction)
		{
			// If the kid is being moved again, it returns while keeping the handler subscribed, so
			// the next movement end tries again.
			if (ReticleKidNavArrow.instance.IsMovingKid())
			{
				return;
			}
			_subscribed = false;
			Dog.instance.GetComponentInChildren<KidAttentionTarget>().ClearAttentionTarget();
			ReticleKidNavArrow.OnKidMovementEnd -= InvokeDogInteraction;
			_shouldPlayDogInteraction = false;
			Kid.instance.Anim.PlayDogInteraction(_targetInteractionIndex);
			Invoke("ResetAttentionTarget", 3.5f);
		}
	}

	private void ResetAttentionTarget()
	{
		if (Kid.instance.Controller.GetAttentionTarget() == null)
		{
			Dog.instance.GetComponentInChildren<KidAttentionTarget>().SetThisAsAttentionTarget();
		}
	}

	private void OnDestroy()
	{
		CancelInvoke("PlayDogInteraction");
		_shouldPlayDogInteraction = false;
	}
}
