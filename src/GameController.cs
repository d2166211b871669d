/*
 * Acts as the scene singleton: Awake sets a 60 fps target and Instance, and Start clears the
 * static follower list for the new scene. It loads levels for replay. It also stores a recorded
 * voice on animalToRecord, saves it as a WAV under the animal's tapClipName and replays it after
 * 0.8 s. It can delete custom audio from every Animal, sending analytics events along the way.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	public static GameController Instance;
	/// <summary>
	/// Must be set before AnimalVoiceRecorded is called.
	/// </summary>
	[HideInInspector]public Animal animalToRecord;
	
	void Awake() {
		Application.targetFrameRate = 60;
		Instance = this;
	}

	private void Start() {
		// The static list outlives scene loads, so entries from a previous scene are dropped here.
		Follower.allFollowers.Clear();
	}

	public void LoadLevel(string levelName) {
		STAnalyticsEvent.Send("Re-play button tapped");
		UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
	}

	public void AnimalVoiceRecorded(AudioClip aClip) {
		animalToRecord.customAudioClip = aClip;
		
		// Play the new audio clip in a few seconds
		StartCoroutine(AutoTriggerRecordedVoice(animalToRecord, 0.8f));
		
		SavWav.Save(animalToRecord.tapClipName, aClip);
		UIMenu.Instance.deleteAllCustomAudioButton.interactable = true;

		var anEvent = new STAnalyticsEvent("Voice recorded"); 
		anEvent.Add("Animal: ", animalToRecord.name);
		anEvent.Send();
	}

	private System.Collections.IEnumerator AutoTriggerRecordedVoice(Animal animal, float delay) {
		yield return new WaitForSeconds(delay);

		animal.DoOnTapAction();
	}

	public void DeleteAllCustomAudio() {
		// FindObjectsOfType returns only active objects, so inactive Animals keep their custom
		// audio.
		var objs = FindObjectsOfType(typeof(Animal)) as Animal[];
		for (var i = 0; i < objs.Length; i++) {
			objs[i].DeleteCustopOnTapAudio();
		}

		MusicManager.Instance.PlayClip("ItemsGoToBin", 1.0f);
		
		UIMenu.Instance.deleteAllCustomAudioButton.interactable = false;
		
		STAnalyticsEvent.Send("Custom audio deleted");
	}
}
