using UnityEngine;

/// <summary>
/// A burst of particles shown while an activity runs (colour reveals, the cat's basket).
/// </summary>
public class ParticleBurst : MonoBehaviour
{
	/// <summary>
	/// Stops every particle system of the burst and clears the particles already out.
	/// </summary>
	public void HideParticles()
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].Stop();
			systems[i].Clear();
		}
	}

	/// <summary>
	/// Hides the particles of every burst in the scene; activities call it when they end.
	/// </summary>
	public static void HideAllParticles()
	{
		ParticleBurst[] bursts = FindObjectsOfType(typeof(ParticleBurst)) as ParticleBurst[];
		if (bursts == null)
		{
			return;
		}
		for (int i = 0; i < bursts.Length; i++)
		{
			bursts[i].HideParticles();
		}
	}
}
