/*
 * Extensions that switch a particle system's emission on or off and set its emission rate over
 * time.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
	public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
	{
		// Setting the module's fields applies to the particle system itself.
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.enabled = enabled;
	}

	public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
	{
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.rateOverTime = emissionRate;
	}
}
