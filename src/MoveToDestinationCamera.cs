/*
 * Moves its GameObject to a chosen point in one of three modes. FreeMove runs a coroutine that
 * ramps speed up through movementCurve, then ramps it down once inside a stopping distance, and
 * spawns a pooled destination marker that faces the TBCameraRig center. NodeSmoothMove tweens with
 * DOTween at a constant speed, and NodeBlink does nothing here. Both moving modes set the moving
 * flag and end in ReachedDestination, which raises OnDestinationReached, despawns the marker and
 * clears the flag. The last instance to wake is exposed as a static singleton.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using EasyEditor;

public class MoveToDestinationCamera : MonoBehaviour 
{
	public static MoveToDestinationCamera instance;
	
	public float targetHeight = 5.0f;
	public float movementSpeed = 10.0f;
	private float _spherecastRadius = 2.0f;
	public MovementTypes movementType;
	
	//Animation Curve Properties
	public bool useCustomCurve = true;
	
	[Visibility("useCustomCurve", false)]
	public Ease movementEaseType = Ease.OutQuad;
	[Visibility("useCustomCurve", true)]
	public AnimationCurve movementCurve;
	
	public delegate void MovementEvent();
	public static MovementEvent OnDestinationReached;
	
	public delegate void InteractionEvent(GameObject g);
	public static InteractionEvent OnHoverEnter;
	public static InteractionEvent OnHoverExit;

	private RaycastHit _hit;
	private GameObject _hoveredObject;
	private LayerMask _destinationMarkerMask;
	private Transform _destinationMarker;

	private bool _moving;
	private float _accelerationTime = 1.0f;
	private float _currentAcceleration;
	private float _stoppingDistance;
	private float _sqrStoppingDistance;
	private IEnumerator _moveRoutine;

	private void Awake()
	{
		instance = this;
		_destinationMarkerMask = 1 << LayerMask.NameToLayer("DestinationMarker");
		// This is the distance a linear ramp from full speed to zero covers over
		// _accelerationTime: speed 10 over 1 s gives 5 units, compared squared as 25. It is
		// computed once, so later changes to movementSpeed do not update it.
		_stoppingDistance = movementSpeed * _accelerationTime * 0.5f;
		_sqrStoppingDistance = _stoppingDistance * _stoppingDistance;
	}

	public void MoveToDestination(Vector3 destination)
	{
		switch (movementType)
		{
			case MovementTypes.FreeMove:
				DespawnCurrentMarker();
				
				if (_moveRoutine != null)
				{
					// Stopping the old routine leaves _currentAcceleration as it was, so the new
					// move ramps from that speed instead of from zero.
					StopCoroutine(_moveRoutine);
				}
				// The target sits targetHeight above the point, while the marker spawns at the
				// point itself.
				Vector3 dest = destination + Vector3.up * (targetHeight);
				_moveRoutine = MoveRoutine(dest);
				// Flattened to the horizontal plane so the marker only turns about the vertical
				// axis toward the rig center.
				Vector3 directionToTBCenter = Vector3.ProjectOnPlane(PrineVia.TBCameraRig.instance.GetTBCenter().position - destination, Vector3.up);
				SetDestinationMarker(PoolBoss.SpawnInPool("CameraDestinationMarker", destination, Quaternion.LookRotation(directionToTBCenter)));
				 
				StartCoroutine(_moveRoutine);
			break;
			case MovementTypes.NodeSmoothMove:
				SetMoving(true);
				// A move still running is killed, so its completion cannot end this one.
				transform.DOKill();
			// SetSpeedBased makes movementSpeed units per second instead of a duration; no
			// targetHeight is added in this mode.
			transform.DOMove(destination, movementSpeed).SetSpeedBased().SetEase(Ease.OutQuad).OnComplete(ReachedDestination);
			break;
			case MovementTypes.NodeBlink:
			break;
		}
	}
	
	IEnumerator MoveRoutine(Vector3 destination)
	{
		SetMoving(true);
		float startTime = Time.time;
		// The time left to reach full acceleration scales with the shortfall: an acceleration of
		// 0.4 with 1 s gives 0.6 s. At 1, the start and end are equal and the guard below keeps
		// the value at 1.
		float fullAccelerationTime = startTime + (_accelerationTime * (1-_currentAcceleration));
		float startAcceleration = _currentAcceleration;
		
		Vector3 startPos = transform.position;
		float sqrDistToDest = float.PositiveInfinity;
		//Accelerate
		while (IsMoving() && sqrDistToDest > _sqrStoppingDistance)
		{
			if (startTime != fullAccelerationTime)
			{
				// The ramp carries on from the acceleration a stopped move left behind.
				_currentAcceleration = Mathf.Lerp(startAcceleration, 1.0f, Mathf.InverseLerp(startTime, fullAccelerationTime, Time.time));
			}
			transform.position = Vector3.MoveTowards(transform.position, destination, movementSpeed * movementCurve.Evaluate(_currentAcceleration) * Time.deltaTime);
			
			sqrDistToDest = (destination - transform.position).sqrMagnitude;
			yield return null;
		}
		
		//Stop
		
		float stopTime = Time.time;
		// Deceleration lasts in proportion to the current acceleration, so a full-speed stop takes
		// the whole _accelerationTime.
		float fullStopTime = stopTime + (_accelerationTime * _currentAcceleration);
		
		while (Time.time < fullStopTime)
		{
			if (stopTime != fullStopTime)
			{
				// The reversed bounds make this fall from 1 at stopTime to 0 at fullStopTime.
				_currentAcceleration = Mathf.Max(Mathf.InverseLerp(fullStopTime, stopTime, Time.time), 0);
			}
			transform.position = Vector3.MoveTowards(transform.position, destination, movementSpeed * movementCurve.Evaluate(_currentAcceleration) * Time.deltaTime);
			yield return null;
		}
		
		// Called when the stop timer ends; the position is not snapped to the destination.
		ReachedDestination();
	}
	 
	/// <summary>
	/// Fades out and back in with zero duration, one frame apart.
	/// </summary>
	IEnumerator FadeRoutine()
	{ 
		PrineVia.TBFade.FadeOut(0);
		
		yield return null;
		
		PrineVia.TBFade.FadeIn(0);
	}

	public void SetDestinationMarker(Transform marker)
	{
		_destinationMarker = marker;
	}
	
	void ReachedDestination()
	{ 
		if (OnDestinationReached != null)
		{
			OnDestinationReached.Invoke();
		}
		
		DespawnCurrentMarker();

		SetMoving(false);
	} 

	public void DespawnCurrentMarker()
	{
		if (_destinationMarker != null)
		{
			// Returned to the pool and cleared, so a second call does nothing.
			PoolBoss.Despawn(_destinationMarker);
			_destinationMarker = null;
		}
	}

	public void SetMoving(bool val) 
	{
		_moving = val;
	}
	
	public bool IsMoving()
	{
		return _moving;
	} 

	void SetHoveredObject(GameObject g)
	{
		_hoveredObject = g;
	}
	
	GameObject GetHoveredObject()
	{
		return _hoveredObject;
	}

	private void OnDrawGizmos()
	{  
		if (_destinationMarker != null)
		{  
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(_destinationMarker.position + Vector3.up * targetHeight, _stoppingDistance);
		}
	}

	public enum MovementTypes
	{
		FreeMove,
		NodeSmoothMove,
		NodeBlink
	}
}
