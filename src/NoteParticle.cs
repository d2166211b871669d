using UnityEngine;
using System.Collections;

/// <summary>
/// The note an animal shows while it sings (Animal.ShowNote instantiates it).
/// </summary>
public class NoteParticle : MonoBehaviour
{
	const float fadeOutDuration = 0.5f;

	Material noteMaterial;
	bool isOut;

	/// <summary>
	/// The animal's own note material, shared by every renderer of the note.
	/// </summary>
	public Material NoteMaterial
	{
		get { return noteMaterial; }
		set
		{
			noteMaterial = value;
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sharedMaterial = value;
			}
		}
	}

	/// <summary>
	/// Ends the note: it stops emitting, fades out over half a second and is destroyed.
	/// </summary>
	public void TriggerOut()
	{
		if (isOut)
		{
			return;
		}
		isOut = true;
		StartCoroutine(FadeOutAndDestroy());
	}

	IEnumerator FadeOutAndDestroy()
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			systems[i].Stop();
		}

		// Renderer.material is the renderer's own copy, so the animal's shared note material keeps
		// its colour for the next note.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		Material[] fadingMaterials = new Material[renderers.Length];
		float[] startAlphas = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
		{
			fadingMaterials[i] = renderers[i].material;
			if (fadingMaterials[i] != null)
			{
				startAlphas[i] = fadingMaterials[i].color.a;
			}
		}

		float time = 0;
		while (time < fadeOutDuration)
		{
			time += Time.deltaTime;
			float alpha = Mathf.Clamp01(1f - time / fadeOutDuration);
			for (int i = 0; i < fadingMaterials.Length; i++)
			{
				if (fadingMaterials[i] != null)
				{
					Color c = fadingMaterials[i].color;
					c.a = startAlphas[i] * alpha;
					fadingMaterials[i].color = c;
				}
			}
			yield return null;
		}
		Destroy(gameObject);
	}
}
