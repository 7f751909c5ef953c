/*
 * Casts a sphere of rays from an origin and turns their hits into a push-away vector. Start
 * generates the rays from inverseResolution, in degrees, and shortens the reach of downward-facing
 * rays. Callers fire every ray at once, or a set number per call in round-robin.
 * GetCorrectionVector then merges the latest hit results into a direction in xyz and a strength in
 * w. Start must run before firing or reading, because the ray array is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityManager : MonoBehaviour 
{
	[System.Serializable]
	public class ProximityRay
	{
		public bool hasHitObject;
		public float distToHitObject;
		public float sqrDistanceToHitObject;
		public float strength;

		private Vector3 _direction;
		private float _headRadius;
		private float _rayDistance;
		private RaycastHit _hit;
		private GameObject _objectHit;
		private Vector3 _hitNormal;
		private Vector3 _reflectionDirection;
		private LayerMask _proximityMask;

		public ProximityRay(Vector3 direction, float headRadius, float rayDistance, LayerMask proximityMask)
		{
			_direction = direction.normalized;
			_headRadius = headRadius;
			_rayDistance = rayDistance;
			_proximityMask = proximityMask;
		}

		public Vector3 GetDirection()
		{
			return _direction;
		}

		public Vector3 GetReflectionDirection()
		{
			return _reflectionDirection;
		}

		public bool FireProximityRay(Vector3 origin)
		{
			// Each call overwrites this ray's public results, which persist until it is fired
			// again. Under FireRays, GetCorrectionVector therefore mixes rays fired on different
			// calls.
			hasHitObject = Physics.Raycast(origin, _direction, out _hit, _rayDistance, _proximityMask);
			if (hasHitObject)
			{
				_objectHit = _hit.collider.gameObject;
				_hitNormal = _hit.normal;
				
				// The push direction points straight back along the ray, away from the hit.
				_reflectionDirection = -_direction;
				
				distToHitObject = (_hit.point - origin).magnitude;
				// Strength goes from 0 at full ray length to 1 at the head radius. For example, a
				// range of 7.5, a radius of 1.5 and a hit at 4.5 give 0.5; closer hits clamp to 1.
				strength = Mathf.InverseLerp(_rayDistance, _headRadius, distToHitObject);
			}
			else
			{
				// On a miss, distToHitObject keeps its last value, so read hasHitObject first.
				_objectHit = null;
				_hit.normal = Vector3.zero;
				_reflectionDirection = Vector3.zero;
				strength = 0.0f;
			}
			return hasHitObject;
		}
	}

	[HideInInspector]
	public new Transform transform;
	
	public float playerHeadSafeRadius = 1.5f;
	public float inverseResolution = 5.0f;
	
	public LayerMask proximityMask;
	
	float _paddedSafeRadius;
	float _paddingMultiplier = 5.0f;
	
	Transform _raysOrigin;
	ProximityRay[] _proximityRays;
	
	int _proximityRaysIndex;
	
	Vector4 _correctionVector;
	
	void Awake()
	{
		transform = GetComponent<Transform>();

		// With the defaults, 1.5 × 5 gives a reach of 7.5 for level and upward rays.
		_paddedSafeRadius = playerHeadSafeRadius * _paddingMultiplier;
	}
	
	void Start()
	{
		_proximityRays = SetUpProximityRays();
	}
	
	ProximityRay[] SetUpProximityRays()
	{
		Ray ray = new Ray();
		ray.origin = Vector3.zero;
		
		Vector3 direction = Vector3.right;
		
		// A step of 5 gives 72 rays per ring and 36 rings, 2592 rays in all. Each ray is the
		// previous direction turned one more step, so the rotations accumulate.
		int raysPerSphere = Mathf.FloorToInt(360.0f / inverseResolution);
		Quaternion strafeRotation = Quaternion.Euler(Vector3.right * inverseResolution);
		Quaternion sliceRotation = Quaternion.Euler(Vector3.forward * inverseResolution);
		List<ProximityRay> proximityRays = new List<ProximityRay>();
		for (int i = 0; i < raysPerSphere / 2; i++)
		{
			// Each ring tilts the direction one step about z. The 72 inner steps about x then
			// bring it back to where the ring began, when 360 is a multiple of the step.
			direction = sliceRotation * direction;
			for (int j = 0; j < raysPerSphere; j++)
			{
				direction = strafeRotation * direction;
				
				float downwardsDir = Vector3.Dot(direction, Vector3.down);
				// Clamped so only downward-facing rays shorten: straight down reaches 4, and level
				// rays reach 7.5 with the defaults.
				downwardsDir = Mathf.Clamp01(downwardsDir);
				
				ProximityRay pr = new ProximityRay(direction, 
				                                   playerHeadSafeRadius, 
				                                   Mathf.Lerp(_paddedSafeRadius, 4.0f, downwardsDir), 
				                                   proximityMask);
				proximityRays.Add(pr);
			}
		}
		return proximityRays.ToArray();
	}
	
	public Vector4 GetCorrectionVector()
	{
		Vector3 dirSum = Vector3.zero;
		float strengthSquaredSum = 0.0f;
		int numRaysHit = 0;
		for (int i = 0; i < _proximityRays.Length; i++)
		{
			if (_proximityRays[i].hasHitObject)
			{
				dirSum += _proximityRays[i].GetReflectionDirection().normalized * _proximityRays[i].strength;
				strengthSquaredSum += (_proximityRays[i].strength * _proximityRays[i].strength);
				numRaysHit++;
			}
		}
		
		if (numRaysHit > 0)
		{
			// Dividing by the hit count before normalizing leaves the direction unchanged: it is
			// the strength-weighted mean of the reflections.
			Vector3 finalDirection = (dirSum / numRaysHit).normalized;
			// The squared strengths are divided by the total ray count, not the hits, so a single
			// ray at strength 1 among 2592 gives about 0.0004.
			float finalStrength = strengthSquaredSum / _proximityRays.Length;
			
			_correctionVector.x = finalDirection.x;
			_correctionVector.y = finalDirection.y;
			_correctionVector.z = finalDirection.z;
			_correctionVector.w = finalStrength;
		}
		else
		{
			_correctionVector = Vector4.zero;
		}
		return _correctionVector;
	}
	
	public void FireAllRays(Vector3 origin)
	{
		for (int i = 0; i < _proximityRays.Length; i++)
		{
			_proximityRays[i].FireProximityRay(origin);
		}
	}
	
	public void FireRays(int numberOfRays, Vector3 origin)
	{
		for (int i = 0; i < numberOfRays; i++)
		{
			// Round-robin: with 2592 rays and 100 per call, a full sweep takes 26 calls.
			_proximityRays[_proximityRaysIndex].FireProximityRay(origin);
			IncrementProximityRaysIndex();
		}
	}

	public float GetPlayerHeadSafeRadius()
	{ 
		return playerHeadSafeRadius;
	}

	public float GetPaddedSafeRadius()
	{
		return _paddedSafeRadius;
	}

	public void SetRaysOrigin(Transform t)
	{
		_raysOrigin = t;
	}
	
	public LayerMask GetLayerMask()
	{
		return proximityMask;
	}

	void IncrementProximityRaysIndex()
	{
		SetProximityRaysIndex(_proximityRaysIndex + 1);
	}
	
	void SetProximityRaysIndex(int val)
	{
		// Wraps to 0 at the end, which keeps the index in range when it is advanced one at a time.
		if (val >= _proximityRays.Length)
		{
			_proximityRaysIndex = 0;
		}
		else
		{
			_proximityRaysIndex = val;
		}
	}
}
