/*
 * Moves an object in a straight line between its starting local position and a point distanceLimit
 * along the movement axis, using DOTween. Awake records both endpoints once, so later edits to the
 * transform or to the parameters do not shift them. Each loop starts a position tween and, beside
 * it, a 0-to-1 tween on _normalizedSpeed that drives the movement effects. It then polls every
 * frame until the position tween stops, re-checking the goal and rider goals, and finally snaps to
 * the exact endpoint. ResetObject kills running tweens and returns the object to its start, and
 * the gizmo draws the path in both edit mode and play mode.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using EasyEditor;

public class MoverTriggeredObject : TriggeredObject
{
	public MovementParameters movementParameters;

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

	/// <summary>
	/// Both endpoints are in the parent's local space, matching localPosition, which is why the
	/// play-mode gizmo converts them with transform.parent.
	/// </summary>
	protected Vector3 _startPos;
	protected Vector3 _endPos;
	protected float _normalizedSpeed;  //  used for soundscape

	protected override void Awake()
	{
		base.Awake();

		_Goal = GetComponent<Goal>();
		_InteractiveObject = GetComponent<InteractiveObject>();

		movementParameters.InitParameters(transform);

		_startPos = transform.localPosition;
		// Example: start (2,0,0), axis (0,1,0) and distanceLimit 3 give an end of (2,3,0).
		_endPos = _startPos + (movementParameters.GetMovementAxis() * movementParameters.distanceLimit);
	}

	protected override IEnumerator PlayForwardLoop()
	{
		// DOTween captures the start value when the tween begins, so a move that starts partway
		// along still takes the full movementTime over the shorter distance.
		Tween moveTween =
			transform.DOLocalMove(_endPos, movementTime, false)
				.SetEase(forwardEaseType);

		// Reset to rest before the value tween starts. That tween is not stored and shares the
		// move's duration and ease, so its value follows the move's progress.
		_normalizedSpeed = 0f;
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, movementTime)
			.SetEase(forwardEaseType);

		PlayFXOnMovementStart();

		if (_Goal != null)
		{
			while (moveTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				// Checks run after the end of the frame, so they see the position DOTween applied
				// during that frame.
				yield return new WaitForEndOfFrame();
				_Goal.IsSatisfied();
				UpdateRiderGoals();
			}

			// One more check after the loop covers the final step, which the tween applies on the
			// frame it stops playing.
			_Goal.IsSatisfied();
			UpdateRiderGoals();
		}
		else
		{
			while (moveTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				yield return new WaitForEndOfFrame();
				UpdateRiderGoals();
			}

			UpdateRiderGoals();
		}

		// Snapping removes any float drift, so the object always ends exactly on the stored
		// endpoint.
		transform.localPosition = _endPos;

		PlayFXOnMovementEnd();
	}

	protected override IEnumerator PlayReverseLoop()
	{
		// Example: a percent of 0.5 with movementTime 2 gives a reverse time of 1 second.
		// Otherwise reverseMovementTime is used as it stands.
		float time = reverseTimeIsPercentOfForward ? reverseMovementTimePercent * movementTime : reverseMovementTime;	

		Tween moveTween =
			transform.DOLocalMove(_startPos, time, false)
				.SetEase(reverseEaseType);

		_normalizedSpeed = 0f;
		DOTween.To(() => _normalizedSpeed, x => _normalizedSpeed = x, 1f, time)
			.SetEase(reverseEaseType);

		PlayFXOnMovementStart();

		if (_Goal != null)
		{
			while (moveTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				yield return new WaitForEndOfFrame();
				_Goal.IsSatisfied();
				UpdateRiderGoals();
			}

			_Goal.IsSatisfied();
			UpdateRiderGoals();
		}
		else
		{
			while (moveTween.IsPlaying())
			{
				PlayFXOnMovement(_normalizedSpeed);

				yield return new WaitForEndOfFrame();
				UpdateRiderGoals();
			}

			UpdateRiderGoals();
		}

		transform.localPosition = _startPos;

		PlayFXOnMovementEnd();
	}

	public override void ResetObject()
	{
		base.ResetObject();
		// A move still running would carry the object off its start again.
		transform.DOKill();
		transform.localPosition = _startPos;
	}

	void OnDrawGizmosSelected()
	{
		// In edit mode with no parameters assigned, nothing is drawn.
		if (Application.isPlaying == false && movementParameters == null)
		{
			return;
		}

		if (Application.isPlaying)
		{
			Gizmos.color = Color.green;

			// Play mode draws the endpoints Awake stored, converted from parent space, so a parent
			// transform is needed here.
			Vector3 worldStartPos = transform.parent.TransformPoint(_startPos);
			Vector3 worldEndPos = transform.parent.TransformPoint(_endPos);

			Gizmos.DrawLine(worldStartPos,
							worldEndPos);

			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(worldStartPos, 0.2f);
			Gizmos.DrawSphere(worldEndPos, 0.2f);

			// The rider search sphere is centred on the override transform plus
			// riderLocalSearchCenter rotated into that transform's space, or on this object when
			// there is no override.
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
		else
		{
			Transform T = GetComponent<Transform>();

			// In edit mode Awake has not run, so the end is worked out from the current world
			// position and the axis.
			Vector3 worldEndPos =
				T.position +
				(T.GetAxisDirection(movementParameters.movementAxis,
									movementParameters.movementSpace) *
				 movementParameters.distanceLimit);

			Gizmos.color = Color.green;
			Gizmos.DrawLine(T.position,
							worldEndPos);

			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(T.position, 0.25f);
			Gizmos.DrawSphere(worldEndPos, 0.25f);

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
					Gizmos.DrawWireSphere(T.position
						+ T.TransformDirection(riderLocalSearchCenter),
											riderSearchRadius);
				}
			}
		}
	}
}
