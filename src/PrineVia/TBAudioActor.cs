using UnityEngine;
using DarkTonic.MasterAudio;

namespace PrineVia {
	/// <summary>
	/// A character's voice: plays Master Audio sound groups from its transform, one at a time.
	/// </summary>
	public class TBAudioActor : MonoBehaviour {
		/// <summary>
		/// Where the actor's sounds play from. Starts as this object's transform; callers may
		/// point it elsewhere (e.g. at a bone).
		/// </summary>
		public new Transform transform;

		private PlaySoundResult _currentSound;

		private void Awake() {
			transform = base.transform;
		}

		/// <summary>
		/// Plays soundGroup from the actor's transform. followTransform keeps the sound on the
		/// transform as it moves instead of leaving it where it started; interrupt stops the sound
		/// the actor is still playing first. An empty name only does the interrupt.
		/// </summary>
		public void PlayClip(string soundGroup, bool followTransform, bool interrupt, float volume = 1f, float pitch = 1f) {
			if (interrupt && IsPlayingSound()) {
				_currentSound.ActingVariation.Stop();
			}
			if (string.IsNullOrEmpty(soundGroup)) {
				return;
			}
			if (followTransform) {
				_currentSound = MasterAudio.PlaySound3DFollowTransform(soundGroup, transform, volume, pitch);
			}
			else {
				_currentSound = MasterAudio.PlaySound3DAtTransform(soundGroup, transform, volume, pitch);
			}
		}

		public bool IsPlayingSound() {
			return _currentSound != null && _currentSound.ActingVariation != null && _currentSound.ActingVariation.IsPlaying;
		}
	}
}
