using System.Collections;
using UnityEngine;
using PrineVia;

/// <summary>
/// The pointer controller shown with a tutorial message: lights the button to use and can sway
/// to show pointing.
/// </summary>
public class DaydreamControllerGraphic : TutorialGraphic
{
	public static DaydreamControllerGraphic instance;

	public Transform model;
	public GameObject clickButtonHighlight;
	public GameObject appButtonHighlight;
	public GameObject touchpadHighlight;
	public float blinkInterval = 0.5f;
	public float rotationAngle = 20f;
	public float rotationPeriod = 2f;

	private GameObject _shownHighlight;
	private Coroutine _blinkRoutine;
	private Coroutine _rotationRoutine;

	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}

	/// <summary>
	/// Lights the given button; with highlight it blinks to call for a press, otherwise it stays lit
	/// (held).
	/// </summary>
	public void ShowButton(TBAVRInputType button, bool highlight = true)
	{
		HideButtons();
		switch (button)
		{
			case TBAVRInputType.ClickButton:
				_shownHighlight = clickButtonHighlight;
				break;
			case TBAVRInputType.AppButton:
				_shownHighlight = appButtonHighlight;
				break;
			default:
				_shownHighlight = touchpadHighlight;
				break;
		}
		_shownHighlight.SetActive(true);
		if (highlight)
		{
			_blinkRoutine = StartCoroutine(BlinkRoutine());
		}
	}

	public void StartRotationRoutine()
	{
		if (_rotationRoutine != null)
		{
			StopCoroutine(_rotationRoutine);
		}
		_rotationRoutine = StartCoroutine(RotationRoutine());
	}

	public override void Hide()
	{
		HideButtons();
		if (_rotationRoutine != null)
		{
			StopCoroutine(_rotationRoutine);
			_rotationRoutine = null;
		}
		model.localRotation = Quaternion.identity;
		base.Hide();
	}

	void HideButtons()
	{
		if (_blinkRoutine != null)
		{
			StopCoroutine(_blinkRoutine);
			_blinkRoutine = null;
		}
		clickButtonHighlight.SetActive(false);
		appButtonHighlight.SetActive(false);
		touchpadHighlight.SetActive(false);
	}

	IEnumerator BlinkRoutine()
	{
		WaitForSeconds wait = new WaitForSeconds(blinkInterval);
		while (true)
		{
			yield return wait;
			_shownHighlight.SetActive(!_shownHighlight.activeSelf);
		}
	}

	/// <summary>
	/// Sways the controller left and right about its up axis, as a player pointing around would.
	/// </summary>
	IEnumerator RotationRoutine()
	{
		float t = 0f;
		while (true)
		{
			t += Time.deltaTime;
			model.localRotation = Quaternion.Euler(0f, Mathf.Sin(t * 2f * Mathf.PI / rotationPeriod) * rotationAngle, 0f);
			yield return null;
		}
	}
}
