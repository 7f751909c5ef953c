/*
 * When enabled while Time.timeScale is below 1, advances the particle system each update by
 * unscaled delta time. If a TimedDespawner is present, it also despawns the object after that
 * lifetime, counted in unscaled seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// When time scale is down, use this to make particle effects update independently from the scene.
/// </summary>
public class ParticlesUnscaledTime : MonoBehaviour
{
	private ParticleSystem _ParticleSystem;
	private TimedDespawner _TimedDespawner;

	void Awake ()
	{
		_ParticleSystem = GetComponent<ParticleSystem>();
		_TimedDespawner = GetComponent<TimedDespawner>();
	}
	
	void OnEnable ()
	{
		// Time.timeScale is checked only at enable; later changes neither add nor remove the
		// subscription.
		if (Time.timeScale < 1)
		{
			UpdateManager.OnUpdate += OnUpdate;
			if (_TimedDespawner != null)
			{
				StartCoroutine(TimedDespawnRoutine());
			}
		}
	}

	void OnDisable ()
	{
		UpdateManager.OnUpdate -= OnUpdate;
	}

	void OnUpdate ()
	{
		_ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
	}
	
	IEnumerator TimedDespawnRoutine ()
	{
		float startTime = Time.unscaledTime;
		float endTime = startTime + _TimedDespawner.LifeSeconds;
		while (Time.unscaledTime < endTime)
		{
			yield return null;
		}
		
		PoolBoss.Despawn(_TimedDespawner.GetTransform());
	}
}
