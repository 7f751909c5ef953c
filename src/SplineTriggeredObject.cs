/*
 * Moves an object along a MegaShape spline by tweening an alpha from startAlpha to endAlpha, or
 * back, and handing each value to SplineFollow, which positions the object. useSpeed decides
 * whether the number given to the tween is a speed or a duration. When faceForward is set, the
 * object turns each frame toward the nearest spline point just ahead of its current facing, plus
 * the follow offset. The stored _moveTween is what each loop polls to know when the move is over.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using EasyEditor;

[RequireComponent(typeof(SplineFollow))]
public class SplineTriggeredObject : TriggeredObject
{
	public MegaShape spline;
	public float startAlpha;
	public float endAlpha = 1f;
	public bool useSpeed = true;
	[Visibility("useSpeed", true)]
	public float movementSpeed = 1f;
	[Visibility("useSpeed", false)]
	public float movementTime = 1f;
	public Ease forwardEaseType = Ease.InQuad;
	public Ease reverseEaseType = Ease.InQuad;
	public bool faceForward = true;

	SplineFollow _SplineFollow;
	Tween _moveTween;
	float _normalizedSpeed;  //  used for soundscape

	Vector3 _lookPosition;
	Vector3 _nearestWorldPosTangent = Vector3.zero;

	int _nearestWorldPosKnot;
	float _nearestWorldPosAlpha;

	protected override void Awake()
	{
		base.Awake();

		_SplineFollow = GetComponent<SplineFollow>();
	}

	protected override IEnumerator PlayForwardLoop()
	{
		// With SetSpeedBased on, DOTween reads the number as units per second. Example: alpha 0 to
		// 1 at speed 0.5 takes 2 seconds; with it off, movementTime is the duration.
		_moveTween =
			DOVirtual.Float(startAlpha, endAlpha, useSpeed ? movementSpeed : movementTime, UpdateSplineAlpha)
						.SetSpeedBased(useSpeed)
						.SetEase(forwardEaseType);

		_normalizedSpeed = 0f;
		// Uses the same speed-or-time setting and ease as the move tween.
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, useSpeed ? movementSpeed : movementTime)
			.SetSpeedBased(useSpeed)
			.SetEase(forwardEaseType);

		PlayFXOnMovementStart();

		while (_moveTween.IsPlaying())
		{
			PlayFXOnMovement(_normalizedSpeed);

			yield return new WaitForEndOfFrame();
			if (faceForward)
			{
				_lookPosition = spline.FindNearestPointWorld(transform.position + (transform.forward * 0.1f), 10,
																ref _nearestWorldPosKnot,
																ref _nearestWorldPosTangent,
																ref _nearestWorldPosAlpha)
								+ _SplineFollow.offset;
				transform.LookAt(_lookPosition);
			}
		}

		PlayFXOnMovementEnd();
	}

	protected override IEnumerator PlayReverseLoop()
	{
		_moveTween =
			DOVirtual.Float(endAlpha, startAlpha, useSpeed ? movementSpeed : movementTime, UpdateSplineAlpha)
						.SetSpeedBased(useSpeed)
						.SetEase(reverseEaseType);

		_normalizedSpeed = 0f;
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, useSpeed ? movementSpeed : movementTime)
			.SetSpeedBased(useSpeed)
			.SetEase(reverseEaseType);

		PlayFXOnMovementStart();

		while (_moveTween.IsPlaying())
		{
			PlayFXOnMovement(_normalizedSpeed);

			yield return new WaitForEndOfFrame();
			if (faceForward)
			{
				// Samples ahead of the object's facing, as forward does, so it keeps its facing
				// while it travels backward.
				_lookPosition = spline.FindNearestPointWorld(transform.position + (transform.forward * 0.1f), 10,
																ref _nearestWorldPosKnot,
																ref _nearestWorldPosTangent,
																ref _nearestWorldPosAlpha)
								+ _SplineFollow.offset;
				transform.LookAt(_lookPosition);
			}
		}

		PlayFXOnMovementEnd();
	}
	
	void UpdateSplineAlpha(float val)
	{
		// The alpha is set before MoveAlongSpline, so the object is placed using the new value.
		_SplineFollow.Alpha = val;
		_SplineFollow.MoveAlongSpline();
	}
}
