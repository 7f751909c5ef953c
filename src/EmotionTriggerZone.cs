/*
 * Switches the kid's current and default emotion through KidEmotionController when the kid's
 * object enters or leaves the colliders on this object and its children. Inspector toggles choose
 * which changes happen. The small bool methods are not called at runtime; the Visibility and
 * Message attributes name them, so a field shows only when the toggles above it make it matter.
 * Awake turns every collider into a trigger so the enter and exit callbacks fire. In both
 * callbacks the default change runs before the current-emotion change.
 */
using UnityEngine;
using EasyEditor;

public class EmotionTriggerZone : MonoBehaviour 
{

	[Inspector(group = "Current Emotion Change")]
	public bool setCurrentEmotion;

	[Visibility("setCurrentEmotion", true)]
	[Tooltip("If true, the kid won't change emotional states when leaving this trigger volume.")]
	public bool permanent;

	[Visibility("setCurrentEmotion", true)]
	[Tooltip("What emotion should the kid transition to when entering this volume?")]
	public KidEmotionController.Emotions enterEmotion;

	[Tooltip("What emotion should the kid transition to when exiting this volume?")]
	[Visibility(method = "SetCurrentEmotionAndNotPermanent")]
	public KidEmotionController.Emotions exitEmotion;
	
	[Inspector(group = "Default Emotion Change")]
	public bool setNewDefaultEmotion;
	
	[Visibility("setNewDefaultEmotion", true)]
	public bool changeDefaultOnEnter;
	
	[Visibility(method = "SetNewDefaultAndOnEnter")]
	[Message(text = "Cannot set default emotion to Default. Set it to something else.", messageType = MessageType.Error, method = "EnterDefaultEmotionSetToDefault")]
	public KidEmotionController.Emotions enterDefaultEmotion;
	
	[Visibility("setNewDefaultEmotion", true)]
	public bool changeDefaultOnExit;
	
	[Visibility(method = "SetNewDefaultAndOnExit")]
	[Message(text = "Cannot set default emotion to Default. Set it to something else.", messageType = MessageType.Error, method = "ExitDefaultEmotionSetToDefault")]
	public KidEmotionController.Emotions exitDefaultEmotion;

	[Visibility("setCurrentEmotion", true)]
	[Tooltip("The amount of time it takes to blend from one emotional state to another.")]
	public float changeDuration = 1.0f;

	/// <summary>
	/// Colliders on this object and its children, gathered once in Awake.
	/// </summary>
	Collider[] _colliders;

	void Awake ()
	{
		_colliders = GetComponentsInChildren<Collider> ();
		// A collider left as non-trigger gets collision messages instead of
		// OnTriggerEnter/OnTriggerExit, so this zone would never react to it.
		for (var i = 0; i < _colliders.Length; i++){
			_colliders[i].isTrigger = true;
		}
	}

    void OnTriggerEnter (Collider other)
    {
		// Only the kid's own game object counts; a collider on one of the kid's child objects
		// reports its own gameObject and is ignored.
		if(other.gameObject != Kid.instance.gameObject){return;}

		if(setNewDefaultEmotion && changeDefaultOnEnter){
			KidEmotionController.SetDefaultEmotion (enterDefaultEmotion);
		}

		if(setCurrentEmotion){
			// changeDuration is the blend time handed to the controller, 1 second unless set in
			// the inspector.
			KidEmotionController.SetEmotion(enterEmotion, changeDuration);
		}
    }

	void OnTriggerExit (Collider other)
	{
		if(other.gameObject != Kid.instance.gameObject){return;}

		if(setNewDefaultEmotion && changeDefaultOnExit){
			KidEmotionController.SetDefaultEmotion (exitDefaultEmotion);
		}
		// A permanent zone, or one that leaves the current emotion alone, still applies the default
		// change on exit and skips only the current emotion change.
		if(!setCurrentEmotion || permanent){return;}

		KidEmotionController.SetEmotion(exitEmotion, changeDuration);
	}

	/// <summary>
	/// exitEmotion is hidden for a permanent zone because OnTriggerExit returns before reading it.
	/// </summary>
	bool SetCurrentEmotionAndNotPermanent ()
	{
		return setCurrentEmotion && !permanent;
	}

	/// <summary>
	/// Only drives the inspector error message; OnTriggerEnter still passes whatever value is set.
	/// </summary>
	bool EnterDefaultEmotionSetToDefault ()
	{
		return enterDefaultEmotion == KidEmotionController.Emotions.Default;
	}

	bool ExitDefaultEmotionSetToDefault ()
	{
		return exitDefaultEmotion == KidEmotionController.Emotions.Default;
	}

	bool SetNewDefaultAndOnEnter ()
	{
		return setNewDefaultEmotion && changeDefaultOnEnter;
	}

	bool SetNewDefaultAndOnExit ()
	{
		return setNewDefaultEmotion && changeDefaultOnExit;
	}

	void OnDrawGizmos ()
	{
		// Unity looks the icon file up by this name in the project's Gizmos folder.
		Gizmos.DrawIcon (transform.position, "emotionTriggerGizmo-01.png");
	}
}
