/*
 * Places one shared bubble in the world and sets its background, text anchor and optional graphic.
 * It then scales the bubble up from zero with a tween whose completion clears the animating flag.
 * Hiding kills that tween and hides the graphic at once.
 */
using UnityEngine;
using DG.Tweening;
using PrineVia;

/// <summary>
/// The world-space tutorial bubble. It pops in at a position, facing the player, with its text and
/// optionally a tutorial graphic above it.
/// </summary>
public class TutorialMessage : MonoBehaviour
{
	public static TutorialMessage instance;

	public enum BubbleSize { Small, Medium }
	public enum TextPosition { Middle, Bottom }
	public enum GraphicPosition { None, Top }

	[Tooltip("The part that pops in; the root keeps the scale set from outside.")]
	public Transform bubble;
	public GameObject smallBackground;
	public GameObject mediumBackground;
	public TextMesh text;
	public Transform textMiddleAnchor;
	public Transform textBottomAnchor;
	public Transform graphicTopAnchor;
	public float popDuration = 0.3f;

	private TutorialGraphic _graphic;
	private bool _animating;

	void Awake()
	{
		instance = this;
		bubble.gameObject.SetActive(false);
	}

	public void ShowTutorialMessage(string message, Vector3 position, BubbleSize size, TextPosition textPosition, GraphicPosition graphicPosition = GraphicPosition.None, TutorialGraphic graphic = null)
	{
		transform.position = position;
		// The bubble's forward axis points from the player's centre out through its position.
		transform.rotation = Quaternion.LookRotation(position - TBCameraRig.instance.GetTBCenter().position);

		smallBackground.SetActive(size == BubbleSize.Small);
		mediumBackground.SetActive(size == BubbleSize.Medium);
		text.text = message;
		text.transform.localPosition = textPosition == TextPosition.Middle ? textMiddleAnchor.localPosition : textBottomAnchor.localPosition;

		// Any previous graphic is hidden first, so a message shown without one never keeps the
		// last message's graphic.
		HideGraphic();
		if (graphicPosition == GraphicPosition.Top && graphic != null)
		{
			_graphic = graphic;
			_graphic.Show(graphicTopAnchor);
		}

		// Killing the old pop without completing it skips its OnComplete, so the new pop restarts
		// from zero with the flag set.
		bubble.DOKill();
		bubble.gameObject.SetActive(true);
		bubble.localScale = Vector3.zero;
		_animating = true;
		bubble.DOScale(Vector3.one, popDuration).SetEase(Ease.OutBack).OnComplete(() => { _animating = false; });
	}

	public void HideTutorialMessage()
	{
		// The killed tween never runs its OnComplete, so the flag is cleared here by hand.
		bubble.DOKill();
		_animating = false;
		HideGraphic();
		bubble.gameObject.SetActive(false);
	}

	/// <summary>
	/// True while the bubble is popping in.
	/// </summary>
	public bool IsAnimating()
	{
		return _animating;
	}

	void HideGraphic()
	{
		if (_graphic != null)
		{
			_graphic.Hide();
			_graphic = null;
		}
	}
}
