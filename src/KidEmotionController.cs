/*
 * Keeps the kid's emotion as static state shared by all callers. Changes are passed to
 * Kid.instance.Anim, and the new emotion is recorded only when that call reports success. Default
 * is a request, not a stored state: it resolves to the stored default emotion.
 */
using UnityEngine;

public class KidEmotionController : MonoBehaviour {
	#region Enums
	public enum Emotions {Normal, Scared, Nervous, Default};
	#endregion

	#region Variables
	private static Emotions _currentEmotion = Emotions.Normal;
	private static KidEmotionController.Emotions _defaultEmotion;

	// A new kid's animator starts without emotion layers, so the state starts over with it.
	void Awake() { _currentEmotion = Emotions.Normal; _defaultEmotion = Emotions.Normal; }

	public static void SetEmotion(Emotions emotion, float blendTime = -1f) {
		if(_currentEmotion == emotion) {
			Debug.Log("Kid is currently in emotional state " + emotion + " and you're trying to assign it again. That's not necessarily bad, but there's probably something wrong if this is happening too often.");
			return;
		}

		if(emotion == Emotions.Default) {
			ReturnToDefaultEmotion(blendTime);
			return;
		}

		if(Kid.instance.Anim.SetEmotion(emotion, blendTime)) {
			_currentEmotion = emotion;
		}
	}
	public static void ReturnToDefaultEmotion(float blendTime = -1f) {
		// This cannot recurse, because SetDefaultEmotion never stores Default. If the kid already
		// shows the default, SetEmotion only logs and returns.
		SetEmotion(_defaultEmotion, blendTime);
	}
	public static Emotions GetCurrentEmotion() {
		return _currentEmotion;
	}
	public static void SetDefaultEmotion(Emotions emotion) {
		if(emotion != Emotions.Default) {
			_defaultEmotion = emotion;
		}
	}
	#endregion
}
