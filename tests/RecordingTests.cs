/*
 * Tests the voice recording flow. A long press on an animal at the party fills a radial timer,
 * opens the recording panel and lowers the music. The engine then listens to the simulated
 * microphone, trims the voice with some silence around it, saves it as a WAV and gives it to the
 * animal as its tap sound. Record runs the engine alone against different device setups to see
 * which events fire. The last test covers voices loaded at start, the delete button and the
 * threshold slider.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordingTests : EngineTest
{
	/// <summary>Music, menu, hints, the bear, the camera (looking at x 0) and the duck at (2, 0, 2), for sale in PurchaseTests.</summary>
	internal static Duck Meadow()
	{
		Level.MakeLocalization();
		Level.MakeMusic();
		Level.MakeGameController();
		Level.MakeHints(Level.MakeUI());
		Level.MakeBear(new Vector3(-2, 0, 0));
		Level.MakeCamera(new GameObject("Middle").transform);
		return Level.MakeDuck(new Vector3(2, 0, 2));
	}

	internal static T Part<T>(GameObject parent) where T : Component
	{
		return ShelfTests.UI(typeof(T).Name, parent.transform, typeof(T)).GetComponent<T>();
	}

	/// <summary>Where the animal is on the screen.</summary>
	internal static Vector2 At(Animal animal)
	{
		// Projects the centre of the collider's bounds with the main camera, so a tap there hits
		// the collider.
		return Camera.main.WorldToScreenPoint(animal.GetComponent<Collider>().bounds.center);
	}

	/// <summary>The meadow with the recording panel wired as the level wires it, the duck at the party.</summary>
	static Duck Party()
	{
		// Resets the static flag, which a previous test may have left set.
		UIMenu.isTriggeringVoiceRecProcess = false;
		Duck duck = Meadow();
		GameObject panel = UIMenu.Instance.recordingPanel.gameObject;
		VoiceRecordingUI view = panel.AddComponent<VoiceRecordingUI>();
		view.bigCircleGreenGroup = Part<CanvasGroup>(panel);
		view.bigCircleGreyGroup = Part<CanvasGroup>(panel);
		view.waveCircle = Part<Image>(panel);
		view.faderImage = Part<Image>(panel);
		view.speakUpPrompt = Part<Image>(panel).gameObject;
		view.backButton = Part<Button>(panel);
		VoiceRecordingEngine engine = panel.AddComponent<VoiceRecordingEngine>();
		// The game controller receives the finished clip first, then the panel hides.
		engine.onRecordingFinish.AddListener(GameController.Instance.AnimalVoiceRecorded);
		engine.onRecordingFinish.AddListener(clip => view.Hide());
		Frames(1);
		// Setting the state after a frame places the duck at the party, where holding it can start
		// a recording.
		duck.state = Animal.State.EndArea;
		return duck;
	}

	[Fact]
	public void HoldingAnAnimalAtThePartyRecordsAVoiceThatBecomesItsTapSound()
	{
		Duck duck = Party();
		UIMenu ui = UIMenu.Instance;
		AudioSource music = MusicManager.Instance.audioSource;
		// A voice from 1 s to 2 s after the microphone starts.
		EngineHost.MicrophoneSamples = t => t > 1 && t < 2 ? .5f : 0;
		EngineHost.TouchDown(0, At(duck));
		// After 36 frames the mic image shows and the radial fill is between 0.3 and 0.6. Holding
		// for 30 more frames completes it.
		Frames(36);
		Assert.True(ui.recordingTriggerMicImage.gameObject.activeSelf);
		Assert.InRange(ui.recordingTriggerRadialImage.fillAmount, .3f, .6f);
		Frames(30);
		EngineHost.TouchUp(0);
		Frames(20);
		Assert.False(ui.recordingTriggerMicImage.gameObject.activeSelf);
		// The panel sits at half the canvas size, the centre of the screen, and the music drops to
		// 0.05.
		Assert.Equal(UIMenu.canvasSize * .5f, ui.recordingPanel.anchoredPosition);
		Assert.Equal(.05f, music.volume, 3);

		EngineHost.Run(4);
		AudioClip clip = duck.customAudioClip;
		float[] samples = new float[clip.samples];
		clip.GetData(samples, 0);
		// From just before the voice to half the silence after it.
		Assert.InRange(clip.length, 1.5f, 1.8f);
		// The clip starts and ends in silence, with the voice at the quarter point. A 16-bit mono
		// WAV has a 44-byte header plus 2 bytes per sample.
		Assert.Equal(0, samples[0]);
		Assert.Equal(.5f, samples[samples.Length / 4]);
		Assert.Equal(0, samples[samples.Length - 1]);
		Assert.Equal(44 + 2 * clip.samples, new FileInfo(Application.persistentDataPath + "/duck_tap.wav").Length);
		Assert.True(ui.deleteAllCustomAudioButton.interactable);
		Assert.Equal("Duck", STAnalyticsEvent.Sent.Single(e => e.Name == "Voice recorded").Parameters["Animal: "]);
		Assert.False(ui.recordingPanel.gameObject.activeSelf);
		Assert.DoesNotContain("PlayOneShot Recording", EngineHost.Logs);

		// Playback of the new clip comes one second later, together with the animator's one-shot
		// flag and the music back at full volume.
		EngineHost.Run(1);
		Assert.Contains("PlayOneShot Recording", EngineHost.Logs);
		Assert.True(duck.animator.GetBool("OneShot"));
		Assert.Equal(1, music.volume);
		Assert.False(UIMenu.isTriggeringVoiceRecProcess);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ATapNeverShowsTheMicAndAnEarlyReleaseFadesItAway()
	{
		Duck duck = Party();
		UIMenu ui = UIMenu.Instance;
		Vector2 at = At(duck);
		Tap(at.x, at.y);
		Frames(30);
		// A short tap never reaches the point where the mic shows.
		Assert.False(ui.recordingTriggerMicImage.gameObject.activeSelf);
		Assert.False(UIMenu.isTriggeringVoiceRecProcess);

		EngineHost.TouchDown(0, at);
		Frames(40);
		EngineHost.TouchUp(0);
		Frames(2);
		// Released after 40 frames, the fill is partway. It then shrinks frame by frame until the
		// mic hides, and no panel opens.
		float fill = ui.recordingTriggerRadialImage.fillAmount;
		Assert.InRange(fill, .3f, .7f);
		Assert.False(UIMenu.isTriggeringVoiceRecProcess);
		Frames(10);
		Assert.True(ui.recordingTriggerRadialImage.fillAmount < fill);
		Frames(30);
		Assert.False(ui.recordingTriggerMicImage.gameObject.activeSelf);
		Assert.False(ui.recordingPanel.gameObject.activeSelf);
	}

	/// <summary>The events a recording fires in the given seconds, on the device the setup makes.</summary>
	static string Record(float seconds, System.Action device)
	{
		// Each run resets the shared device flags and samples, so the setup changes only what it
		// sets itself.
		UniAndroidPermission.Refused = EngineHost.MicrophoneFails = false;
		EngineHost.MicrophoneSamples = null;
		device();
		string events = "";
		VoiceRecordingEngine engine = new GameObject("Recorder").AddComponent<VoiceRecordingEngine>();
		engine.onPermissionNotGranted.AddListener(() => events += " permission");
		engine.onTimeOut.AddListener(() => events += " timeout");
		engine.onRecordingFailed.AddListener(() => events += " failed");
		engine.onRecordingFinish.AddListener(clip => events += " clip");
		engine.StartRecording();
		EngineHost.Run(seconds);
		// Destroyed immediately, so the next run's engine is the only one.
		Object.DestroyImmediate(engine.gameObject);
		return events.Trim();
	}

	[Fact]
	public void NoPermissionSilenceAQuietVoiceAndAFailingMicrophoneFireTheirEvents()
	{
		// Refusal fires only the permission event. With nothing refused and silent input, the
		// permission event still fires, followed by the timeout.
		Assert.Equal("permission", Record(11, () => UniAndroidPermission.Refused = true));
		Assert.Equal("permission timeout", Record(11, () => { }));
		// Under the threshold, with bursts over it shorter than 0.1 s.
		Assert.Equal("timeout", Record(11, () => EngineHost.MicrophoneSamples = t => t % .2f < .05f ? .5f : .1f));
		Assert.Equal("failed", Record(1, () => EngineHost.MicrophoneFails = true));
		// The microphone stops 1.5 s into a voice.
		Assert.Equal("failed", Record(3, () => EngineHost.MicrophoneSamples = t => (EngineHost.MicrophoneFails = t > 1.5f) ? 0 : .5f));
		// A voice longer than the buffer ends the recording when it is full.
		Assert.Equal("clip", Record(6, () => EngineHost.MicrophoneSamples = t => .5f));
	}

	[Fact]
	public void SavedVoicesLoadAtStartDeletingRemovesThemAndTheSliderSetsTheThreshold()
	{
		// 2205 samples at 22050 Hz make a 0.1 s clip with two set samples. Saved under the duck's
		// name, it loads as the duck's tap sound at start, and the bear gets none.
		AudioClip voice = AudioClip.Create("voice", 2205, 1, 22050, false);
		voice.SetData(new[] { .5f, -.25f }, 0);
		SavWav.Save("duck_tap", voice);
		Duck duck = Party();
		Frames(1);
		float[] samples = new float[2];
		duck.customAudioClip.GetData(samples, 0);
		Assert.Equal(2205, duck.customAudioClip.samples);
		// The tolerance is three places because the WAV stores 16-bit samples.
		Assert.Equal(-.25f, samples[1], 3);
		Assert.Null(Bear.Instance.customAudioClip);
		Button delete = UIMenu.Instance.deleteAllCustomAudioButton;
		Assert.True(delete.interactable);

		// This screen point hits the delete button in this layout. Pressing it deletes the file,
		// clears the clip, disables the button, plays the bin sound and sends the event.
		Tap(964, 708);
		Assert.False(File.Exists(Application.persistentDataPath + "/duck_tap.wav"));
		Assert.Null(duck.customAudioClip);
		Assert.False(delete.interactable);
		Assert.Contains("PlayOneShot ItemsGoToBin", EngineHost.Logs);
		Assert.Equal("Custom audio deleted", STAnalyticsEvent.Sent.Last().Name);

		GameObject go = new GameObject("Treshold", typeof(RectTransform));
		go.SetActive(false);
		TresholdSetter setter = go.AddComponent<TresholdSetter>();
		setter.slider = go.AddComponent<Slider>();
		setter.valueText = Part<Text>(go);
		setter.slider.onValueChanged.AddListener(setter.SliderValueChange);
		go.SetActive(true);
		// The slider starts at the current static threshold. Moving it writes the new level back
		// and shows it with two decimals.
		Assert.Equal(VoiceRecordingEngine.minVoiceLevel, setter.slider.value);
		setter.slider.value = .07f;
		Assert.Equal(.07f, VoiceRecordingEngine.minVoiceLevel);
		Assert.Equal("0.07", setter.valueText.text);
	}
}
