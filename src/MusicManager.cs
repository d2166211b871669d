using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the music, the party loop, the animals' loops that join the music, and the sound effects.
/// Effects asked for by name come from the clips list, found by the clip's name.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public static MusicManager Instance;

	/// <summary>
	/// The music, playing from the start.
	/// </summary>
	public AudioSource audioSource;
	/// <summary>
	/// The party loop, faded in at the end area.
	/// </summary>
	public AudioSource partyAudioSource;
	/// <summary>
	/// Sound effects, played one shot at a time over each other.
	/// </summary>
	public AudioSource sfxAudioSource;

	/// <summary>
	/// Every clip PlayClip and AddClipToMusic can name.
	/// </summary>
	public AudioClip[] clips;

	const float partyFadeDuration = 1f;

	Dictionary<AudioSource, int> fadeAudioIDs = new Dictionary<AudioSource, int>();

	List<AudioSource> loopSources = new List<AudioSource>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (audioSource != null && audioSource.clip != null && !audioSource.isPlaying)
		{
			audioSource.Play();
		}
	}

	void Update()
	{
		// The joined loops follow the effects' volume, which only the recording panel ducks.
		for (int i = 0; i < loopSources.Count; i++)
		{
			loopSources[i].volume = sfxAudioSource.volume;
		}
	}

	public void PlayClip(string clipName)
	{
		PlayClip(clipName, 1f);
	}

	public void PlayClip(string clipName, float volume)
	{
		PlayClip(GetClip(clipName), volume);
	}

	/// <summary>
	/// Plays the named effect after a delay in seconds.
	/// </summary>
	public void PlayClip(string clipName, float volume, float delay)
	{
		AudioClip clip = GetClip(clipName);
		if (clip != null)
		{
			StartCoroutine(PlayClipDelayed(clip, volume, delay));
		}
	}

	public void PlayClip(AudioClip clip)
	{
		PlayClip(clip, 1f);
	}

	public void PlayClip(AudioClip clip, float volume)
	{
		if (clip == null)
		{
			return;
		}
		sfxAudioSource.PlayOneShot(clip, volume);
	}

	IEnumerator PlayClipDelayed(AudioClip clip, float volume, float delay)
	{
		yield return new WaitForSeconds(delay);
		PlayClip(clip, volume);
	}

	AudioClip GetClip(string clipName)
	{
		if (clips != null)
		{
			for (int i = 0; i < clips.Length; i++)
			{
				if (clips[i] != null && clips[i].name == clipName)
				{
					return clips[i];
				}
			}
		}
		Debug.LogWarning("MusicManager: no clip named " + clipName);
		return null;
	}

	/// <summary>
	/// The animal's loop joins the music on a source of its own: looping, started at the time
	/// position of the music playing so it stays in step, at the effects' volume. The animal shows
	/// its note for one pass of the loop.
	/// </summary>
	public void AddClipToMusic(string loopClipName, Animal animal)
	{
		AudioClip clip = GetClip(loopClipName);
		if (clip == null)
		{
			return;
		}

		AudioSource loopSource = gameObject.AddComponent<AudioSource>();
		loopSource.clip = clip;
		loopSource.loop = true;
		loopSources.Add(loopSource);
		loopSource.Play();
		AudioSource music = GetMusicPlaying();
		if (music != null && clip.length > 0)
		{
			loopSource.time = music.time % clip.length;
		}

		if (animal != null && animal.notePrefab != null)
		{
			animal.ShowNote(clip.length);
		}
	}

	/// <summary>
	/// The music fades out and stops while the party loop fades in, in step with it. Joined loops
	/// go on.
	/// </summary>
	public void FadeToPartyLoop()
	{
		StartCoroutine(FadeToPartyLoopCoroutine());
	}

	IEnumerator FadeToPartyLoopCoroutine()
	{
		partyAudioSource.loop = true;
		partyAudioSource.volume = 0;
		partyAudioSource.Play();
		if (audioSource.isPlaying && partyAudioSource.clip != null && partyAudioSource.clip.length > 0)
		{
			partyAudioSource.time = audioSource.time % partyAudioSource.clip.length;
		}
		FadeAudioTo(partyAudioSource, 1, partyFadeDuration);
		yield return FadeAudioTo(audioSource, 0, partyFadeDuration);

		// Stopped rather than left silent, so fading the music back up (the recording panel does)
		// doesn't bring it back over the party loop. A newer fade of the music keeps it playing.
		if (audioSource.volume <= 0)
		{
			audioSource.Stop();
		}
	}

	/// <summary>
	/// Fades the source's volume to the target over the duration in seconds. A newer fade of the
	/// same source takes over from this one.
	/// </summary>
	public Coroutine FadeAudioTo(AudioSource source, float volume, float duration)
	{
		if (source == null)
		{
			return null;
		}
		return StartCoroutine(FadeAudioCoroutine(source, volume, duration));
	}

	IEnumerator FadeAudioCoroutine(AudioSource source, float targetVolume, float duration)
	{
		int internalID;
		fadeAudioIDs.TryGetValue(source, out internalID);
		internalID++;
		fadeAudioIDs[source] = internalID;

		float startVolume = source.volume;
		float time = 0;
		while (time < duration && source != null && fadeAudioIDs[source] == internalID)
		{
			source.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (source != null && fadeAudioIDs[source] == internalID)
		{
			source.volume = targetVolume;
		}
	}

	AudioSource GetMusicPlaying()
	{
		if (audioSource != null && audioSource.isPlaying)
		{
			return audioSource;
		}
		if (partyAudioSource != null && partyAudioSource.isPlaying)
		{
			return partyAudioSource;
		}
		return null;
	}
}
