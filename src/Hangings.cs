using UnityEngine;

public class Hangings : MonoBehaviour {
	public AudioClip[] onTapClips;

	AudioSource aSource;
	private int counter;
	void Start() {
		aSource = GetComponent<AudioSource>();
	}
	public void OnTap() {
		// Cuts off any clip still playing before the next one starts.
		aSource.Stop();
		// Cycles through the clips in order: with three clips, taps play indexes 0, 1, 2, 0.
		aSource.clip = onTapClips[counter % onTapClips.Length];
		aSource.Play();
		counter++;
	}
}
