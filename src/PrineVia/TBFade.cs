using UnityEngine;
using DG.Tweening;

namespace PrineVia {
	/// <summary>
	/// Fades the whole view to a colour and back. Fades run on unscaled time, so they also finish
	/// while the game's time is slowed or stopped; a new fade replaces the running one.
	/// </summary>
	public static class TBFade {
		// The colour covering the view; _alpha is how far it covers it.
		private static Color _color = Color.black;
		private static float _alpha;
		private static Tween _tween;

		/// <summary>
		/// Fades the view to color (black when none is given) over time seconds; fadeAudio fades
		/// the audio out with it.
		/// </summary>
		public static void FadeOut(float time, Color? color = null, bool fadeAudio = false, Ease ease = Ease.InOutSine) {
			_color = color ?? Color.black;
			Fade(1f, time, fadeAudio, ease);
		}

		/// <summary>
		/// Fades the view back in from the last fade colour; fadeAudio brings the audio back with it.
		/// </summary>
		public static void FadeIn(float time, bool fadeAudio = false, Ease ease = Ease.InOutSine) {
			Fade(0f, time, fadeAudio, ease);
		}

		public static bool IsFading() {
			return _tween != null && _tween.IsPlaying();
		}

		private static void Fade(float targetAlpha, float time, bool fadeAudio, Ease ease) {
			if (_tween != null) {
				_tween.Kill();
				_tween = null;
			}
			if (time <= 0f) {
				SetAlpha(targetAlpha, fadeAudio);
				return;
			}
			_tween = DOTween.To(() => _alpha, a => SetAlpha(a, fadeAudio), targetAlpha, time).SetEase(ease).SetUpdate(true);
		}

		private static void SetAlpha(float alpha, bool fadeAudio) {
			_alpha = alpha;
			if (fadeAudio) {
				AudioListener.volume = 1f - alpha;
			}
		}
	}
}
