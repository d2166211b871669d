using UnityEngine;

/// <summary>
/// The particle system's emission rate and on/off, set through its emission module.
/// </summary>
public static class ParticleSystemExtensions {

	public static void SetEmissionRate(this ParticleSystem particleSystem, float rate) {
		ParticleSystem.EmissionModule em = particleSystem.emission;
		em.rate = rate;
	}

	public static void EnableEmission(this ParticleSystem particleSystem, bool enabled) {
		ParticleSystem.EmissionModule em = particleSystem.emission;
		em.enabled = enabled;
	}
}
