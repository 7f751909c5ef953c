/*
 * Rotates an object about an axis in tweened steps of maxRotationAmount degrees. It either turns
 * to one fixed angle and back to zero or, with additiveRotation, adds or removes one step on each
 * trigger. _totalRotationAmount tracks the angle applied so far, updated by a DOVirtual.Float that
 * runs beside the rotation tween, and _targetRotationAmount holds the angle wanted. Each loop
 * rotates by the difference between them and scales its time by the fraction of one full step.
 * Pausing stops new forward starts and both loops, and ResetObject kills the tweens, restores the
 * start rotation and zeroes both counters.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using EasyEditor;

public class RotatorTriggeredObject : TriggeredObject
{
	[Message(text = "For RotatorTriggeredObjects, only max rotation amount is respected. Min rotation amount is ignored.")]
	public RotationParameters rotationParameters;

	[Tooltip("If true, the object will rotate by maxRotationAmount every time it is triggered.")]
	public bool additiveRotation;

	public float movementTime = 1f;

	public bool reverseTimeIsPercentOfForward = true;
	[Visibility("reverseTimeIsPercentOfForward", true)]
	[Range(0f, 1f)]
	public float reverseMovementTimePercent = 1f;
	[Visibility("reverseTimeIsPercentOfForward", false)]
	public float reverseMovementTime = 1f;

	public Ease forwardEaseType = Ease.InQuad;
	public Ease reverseEaseType = Ease.InQuad;

	private Goal _Goal;

	private Quaternion _startRotation;

	/// <summary>
	/// Both are in degrees measured from _startRotation. They are changed only by the loops, the
	/// counter tween and ResetObject.
	/// </summary>
	private float _totalRotationAmount;
	private float _targetRotationAmount;

	private float _rotateTime;
	private float _amountToRotate;

	private Vector3 _localAxis;

	private bool _paused;

	protected float _normalizedSpeed;  //  used for soundscape

	protected override void Awake()
	{
		base.Awake();

		_Goal = GetComponent<Goal>();
		_InteractiveObject = GetComponent<InteractiveObject>();

		rotationParameters.InitParameters(transform);

		_startRotation = transform.localRotation;
	}

	void UpdateRotationAmount(float val)
	{
		_totalRotationAmount = val;
	}

	protected override void StartForward()
	{
		// While paused, base.StartForward is never reached, so no forward movement begins.
		if (_paused)
		{
			return;
		}

		base.StartForward();
	}

	protected override IEnumerator PlayForwardLoop()
	{
		if (_paused)
		{
			yield break;
		}

		// This kills the rotation tween and the counter tween, which is targeted at the transform,
		// so the new move is measured from the angle actually reached.
		transform.DOKill();

		PlayFXOnMovementStart();

		_normalizedSpeed = 0f;
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, movementTime)
			.SetEase(forwardEaseType);

		// Additive example: with a step of 90, both counters at 90 after one trigger, the target
		// becomes 180 and the amount to rotate is 90.
		if (additiveRotation)
		{
			_targetRotationAmount += rotationParameters.maxRotationAmount;
			_amountToRotate = _targetRotationAmount - _totalRotationAmount;
		}
		else
		{
			// Non-additive example: with a step of 90 and a turn stopped at 30, the amount to
			// rotate is 60. If the object is already at 90, the amount is 0.
			_targetRotationAmount = rotationParameters.maxRotationAmount;
			_amountToRotate = _targetRotationAmount - _totalRotationAmount;
		}

		// Example: 60 of a 90-degree step with movementTime 2 gives about 1.33 seconds. An amount
		// of 0 gives a zero-length tween.
		_rotateTime = (_amountToRotate / rotationParameters.maxRotationAmount) * movementTime;

		Tween rotateTween;
		if (rotationParameters.rotationSpace == Space.Self)
		{
			_localAxis = transform.GetAxisDirection(rotationParameters.rotationAxis, Space.World);

			// Both branches add _amountToRotate degrees to the current rotation instead of setting
			// an absolute angle, so the counters decide where the turn ends.
			rotateTween
				= transform.DOLocalRotate(_amountToRotate * _localAxis, _rotateTime, RotateMode.LocalAxisAdd)
							.SetEase(forwardEaseType);
		}
		else
		{
			rotateTween
				= transform.DORotate(_amountToRotate * rotationParameters.GetRotationAxis(), _rotateTime, RotateMode.WorldAxisAdd)
							.SetEase(forwardEaseType);
		}

		// Runs with the same time and ease as the rotation, so _totalRotationAmount follows the
		// angle reached even if the turn is cut short.
		DOVirtual.Float(_totalRotationAmount, _targetRotationAmount, _rotateTime, UpdateRotationAmount)
				.SetEase(forwardEaseType)
				.SetTarget(transform);

		if (_Goal != null)
		{
			while (rotateTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				yield return new WaitForEndOfFrame();
				_Goal.IsSatisfied();
			}

			_Goal.IsSatisfied();
		}
		else
		{
			// Without a goal, it only waits a frame at a time and does not call PlayFXOnMovement
			// during the turn.
			while (rotateTween.IsPlaying())
			{
				yield return null;
			}
		}

		PlayFXOnMovementEnd();
	}

	protected override IEnumerator PlayReverseLoop()
	{
		if (_paused)
		{
			yield break;
		}

		transform.DOKill();

		PlayFXOnMovementStart();

		_normalizedSpeed = 0f;
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, movementTime)
			.SetEase(forwardEaseType);

		if (additiveRotation)
		{
			// Additive example: a target of 180 drops to 90. With the total at 180, the amount is
			// -90, and the turn goes the opposite way.
			_targetRotationAmount -= rotationParameters.maxRotationAmount;
		}
		else
		{
			_targetRotationAmount = 0f;
		}
		_amountToRotate = _targetRotationAmount - _totalRotationAmount;

		float maxTime = reverseTimeIsPercentOfForward ? reverseMovementTimePercent * movementTime : reverseMovementTime;

		// Abs keeps the time positive for a negative amount. For example, -90 over a step of 90
		// with a reverse time of 1 gives 1 second.
		_rotateTime = Mathf.Abs(_amountToRotate / rotationParameters.maxRotationAmount) * maxTime;

		Tween rotateTween;
		if (rotationParameters.rotationSpace == Space.Self)
		{
			_localAxis = transform.GetAxisDirection(rotationParameters.rotationAxis, Space.World);

			rotateTween
				= transform.DOLocalRotate(_amountToRotate * _localAxis, _rotateTime, RotateMode.LocalAxisAdd)
							.SetEase(reverseEaseType);
		}
		else
		{
			rotateTween
				= transform.DORotate(_amountToRotate * rotationParameters.GetRotationAxis(), _rotateTime, RotateMode.WorldAxisAdd)
							.SetEase(reverseEaseType);
		}

		DOVirtual.Float(_totalRotationAmount, _targetRotationAmount, _rotateTime, UpdateRotationAmount)
				.SetEase(reverseEaseType)
				.SetTarget(transform);

		if (_Goal != null)
		{
			while (rotateTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				yield return new WaitForEndOfFrame();
				_Goal.IsSatisfied();
			}

			_Goal.IsSatisfied();
		}
		else
		{
			while (rotateTween.IsPlaying())
			{
				yield return null;
			}
		}

		PlayFXOnMovementEnd();
	}

	public override void ResetObject()
	{
		base.ResetObject();
		// A turn still running would carry the object off its start and overwrite the counters.
		transform.DOKill();
		// The counters are zeroed together with the rotation, so the next forward move starts from
		// a step count of zero.
		transform.localRotation = _startRotation;
		_totalRotationAmount = 0f;
		_targetRotationAmount = 0f;
	}

	public void SetPaused(bool on)
	{
		// This only blocks new starts; a tween already running carries on to its end.
		_paused = on;
	}

	void OnDrawGizmosSelected()
	{
		// Only the rider search sphere is drawn, in play mode and in edit mode alike.
		if (Application.isPlaying)
		{
			if (acceptsRiders && drawRiderGizmo)
			{
				Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null)
				{
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position
						+ riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter),
											riderSearchRadius);
				}
				else
				{
					Gizmos.DrawWireSphere(transform.position
						+ transform.TransformDirection(riderLocalSearchCenter),
											riderSearchRadius);
				}
			}
		}
		else if (acceptsRiders && drawRiderGizmo)
		{
			Transform T = GetComponent<Transform>();

			Gizmos.color = new Color(1f, 0.5f, 0f);
				if (overrideSearchCenter && riderSearchCenterTransform != null)
				{
					Gizmos.DrawWireSphere(riderSearchCenterTransform.position
						+ riderSearchCenterTransform.TransformDirection(riderLocalSearchCenter),
											riderSearchRadius);
				}
				else
				{
					Gizmos.DrawWireSphere(T.position
						+ T.TransformDirection(riderLocalSearchCenter),
											riderSearchRadius);
				}
		}
	}
}
