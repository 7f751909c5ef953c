/*
 * Makes a bird fly away the first time any chosen event fires on a configured set of interactive
 * or triggered objects. Enabling hooks FlyAway onto each event whose flag is set, and disabling
 * unhooks by the same flags, so the two loops must stay in step. The first FlyAway unhooks
 * everything and sets _flownAway, so later calls return at once.
 */
using UnityEngine;

public class AmbientBird : Bird
{
	/// <summary>
	/// One interactive object plus the events that scare the bird; reactOnMove hooks the grab
	/// event.
	/// </summary>
	[System.Serializable]
	public struct ReactionInteractiveObject
	{
		public PlayerInteractiveObject	interactiveObject;
		public bool						reactOnMove;
		public bool						reactOnBounce;
	}

	/// <summary>
	/// One triggered object plus which of its three events each add a FlyAway subscription.
	/// </summary>
	[System.Serializable]
	public struct ReactionTriggeredObject
	{
		public TriggeredObject			triggeredObject;
		public bool						reactOnPlayForward;
		public bool						reactOnPlayReverse;
		public bool						reactOnBounce;
	}

	public ReactionInteractiveObject[]	reactionInteractiveObjects;
	public ReactionTriggeredObject[]	reactionTriggeredObjects;
	/// <summary>
	/// Guards FlyAway so the bird reacts once per instance; nothing here resets it.
	/// </summary>
	private bool						_flownAway = false;

	protected override void OnEnable()
	{
		base.OnEnable();
		SubscribeToReactionObjects();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UnsubscribeFromReactionObjects();
	}

	void Start()
	{
		_BirdLegacyAnim.SetState(BirdLegacyAnim.BirdState.Idle);
	}

	/// <summary>
	/// Any element with a flag set must have its object assigned, because the subscription reads
	/// the event through that reference.
	/// </summary>
	void SubscribeToReactionObjects()
	{
		if(reactionInteractiveObjects != null)
		{
			for(int i = 0; i < reactionInteractiveObjects.Length; i++)
			{
				if(reactionInteractiveObjects[i].reactOnMove)
				{
					reactionInteractiveObjects[i].interactiveObject.OnObjectGrab += FlyAway;
				}
				if(reactionInteractiveObjects[i].reactOnBounce)
				{
					reactionInteractiveObjects[i].interactiveObject.OnObjectBounce += FlyAway;
				}
			}
		}
		

		if(reactionTriggeredObjects != null)
		{
			for(int i = 0; i < reactionTriggeredObjects.Length; i++)
			{
				if(reactionTriggeredObjects[i].reactOnPlayForward)
				{
					reactionTriggeredObjects[i].triggeredObject.OnPlayForward += FlyAway;
				}
				if(reactionTriggeredObjects[i].reactOnPlayReverse)
				{
					reactionTriggeredObjects[i].triggeredObject.OnPlayReverse += FlyAway;
				}
				if(reactionTriggeredObjects[i].reactOnBounce)
				{
					reactionTriggeredObjects[i].triggeredObject.OnBounce += FlyAway;
				}
			}
		}
	}

	void UnsubscribeFromReactionObjects()
	{
		if(reactionInteractiveObjects != null)
		{
			for(int i = 0; i < reactionInteractiveObjects.Length; i++)
			{
				if(reactionInteractiveObjects[i].reactOnMove)
				{
					reactionInteractiveObjects[i].interactiveObject.OnObjectGrab -= FlyAway;
				}
				if(reactionInteractiveObjects[i].reactOnBounce)
				{
					reactionInteractiveObjects[i].interactiveObject.OnObjectBounce -= FlyAway;
				}
			}
		}


		if(reactionTriggeredObjects != null)
		{
			for(int i = 0; i < reactionTriggeredObjects.Length; i++)
			{
				if(reactionTriggeredObjects[i].reactOnPlayForward)
				{
					reactionTriggeredObjects[i].triggeredObject.OnPlayForward -= FlyAway;
				}
				if(reactionTriggeredObjects[i].reactOnPlayReverse)
				{
					reactionTriggeredObjects[i].triggeredObject.OnPlayReverse -= FlyAway;
				}
				if(reactionTriggeredObjects[i].reactOnBounce)
				{
					reactionTriggeredObjects[i].triggeredObject.OnBounce -= FlyAway;
				}
			}
		}
	}

	public override void FlyAway()
	{
		if(_flownAway)
		{
			return;
		}

		// Unhooked before base.FlyAway runs, so none of these events can call back into the bird
		// afterwards.
		UnsubscribeFromReactionObjects();

		_flownAway = true;
		base.FlyAway();
	}
}
