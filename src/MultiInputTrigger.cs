/*
 * Counts charges toward a target and fires UnityEvents when charges are added or removed, at
 * chosen counts, and once when the target is reached. The count is clamped between 0 and
 * chargesNeeded. Every change goes through SetCurrentCharge, which clamps and handles completion.
 * The add and remove methods then run the matching per-count events and the add or remove event,
 * unless completion has happened.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using PrineVia;
public class MultiInputTrigger : MonoBehaviour {
	
	/// <summary>
	/// The number of charges needed to complete this thing.
	/// </summary>
	public int chargesNeeded;
	
	/// <summary>
	/// Specifies how many charges the connected counter has to start with. Generally you'll want this to be 0.
	/// </summary>
	public int startingCharges = 0;

	[EasyEditor.Visibility("completeable", true)]
	[SerializeField] public TriggerEvent OnComplete;
	
	public TriggerEvent OnChargeAdded;
	
	public TriggerEvent OnChargeRemoved;
	
	public Progress[] progressEvents;
	
	
	/// <summary>
	/// Starts at 0; Awake adds startingCharges, which fires the same events as a normal add.
	/// </summary>
	private int _currentCharge;
	private bool _complete;
	
	/// <summary>
	/// If true, calls OnComplete when the counter reaches the specified chargesNeeded.
	/// Set to false to make OnComplete never get called.
	/// </summary>
	public bool completeable = true;
	
	void Awake () {
		if (startingCharges > 0) {
			AddCharges(startingCharges);
		}
	}
	
	public void AddCharge () {
		AddCharges(1);
	}
	
	public void AddCharges (int amount) {
		// Example with chargesNeeded 3 and two charges held: adding 5 clamps the count to 3 and
		// completes. _complete is then already true, so neither the count-3 progress event nor
		// OnChargeAdded fires for that add.
		SetCurrentCharge(_currentCharge + amount);
		
		if (!_complete) {
			PlayProgressEventForChargeCount(_currentCharge, true);
			
			if (OnChargeAdded != null) {
				OnChargeAdded.Invoke();
			}
		}
	}
	
	public void RemoveCharge () {
		RemoveCharges(1);
	}
	
	public void RemoveCharges (int amount) {
		// After completion, removals still lower the count but fire no events, and completion is
		// never undone.
		SetCurrentCharge(_currentCharge - amount);
		
		if (!_complete) {
			PlayProgressEventForChargeCount(_currentCharge, false);
			
			if (OnChargeRemoved != null) {
				OnChargeRemoved.Invoke();
			}
		}
	}
	
	private void SetCurrentCharge (int val) {
		if (val >= chargesNeeded) {
			_currentCharge = chargesNeeded;
			
			// With completeable false, _complete never becomes true, so add and remove events keep
			// firing at the target count.
			if (completeable && !_complete) {
				if (OnComplete != null) {
					OnComplete.Invoke();
				}
				
				_complete = true;
			}
		}
		else if (val < 0) {
			_currentCharge = 0;
		}
		else {
			_currentCharge = val;
		}
	}

	private void PlayProgressEventForChargeCount (int chargeCount, bool chargeAdded) {
		for (int i = 0; i < progressEvents.Length; i++) {
			if (progressEvents[i].chargeCount == chargeCount) {
				if (chargeAdded) {
					if (progressEvents[i].chargeAdded.OnProgress != null) {
						// Plays when playOnce is off, or when it is on and the event hasn't played
						// yet.
						if (progressEvents[i].chargeAdded.playOnce && !progressEvents[i].chargeAdded.eventPlayed || !progressEvents[i].chargeAdded.playOnce) {
							// Writes through the array element itself, so the flag sticks even
							// though Progress and ProgressEvent are structs.
							progressEvents[i].chargeAdded.eventPlayed = true;
							progressEvents[i].chargeAdded.OnProgress.Invoke();
						}
					}
				}
				else {
					if (progressEvents[i].chargeRemoved.OnProgress != null) {
						if (progressEvents[i].chargeRemoved.playOnce && !progressEvents[i].chargeRemoved.eventPlayed || !progressEvents[i].chargeRemoved.playOnce) {
							progressEvents[i].chargeRemoved.eventPlayed = true;
							progressEvents[i].chargeRemoved.OnProgress.Invoke();
						}
					}
				}
			}
		}
	}

	public int GetCurrentCharge () {
		return _currentCharge;
	}

	void OnDrawGizmos () {
		Gizmos.DrawIcon(transform.position, "usbGizmo.png");
	}
	
	[System.Serializable]
	public class TriggerEvent : UnityEvent {}
	
	[System.Serializable]
	public struct Progress {
		public int chargeCount;
		public ProgressEvent chargeAdded;
		public ProgressEvent chargeRemoved;
	}
	
	[System.Serializable]
	public struct ProgressEvent {
		[SerializeField] public TriggerEvent OnProgress;
		
		public bool playOnce;
		[EasyEditor.ReadOnly]
		public bool eventPlayed;
	}
}
