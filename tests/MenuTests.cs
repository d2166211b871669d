/*
 * Exercises the menu-side components. An Escape queue presses the most recently enabled back
 * button or, when none is left, pauses time and shows a quit dialogue. A canvas scaler picks its
 * reference height from screen size and density. Popups, scale animations and grouped button tints
 * are covered, along with a marketing message flow with a parent gate and a timed trigger. Each
 * helper builds its object inactive, wires its fields and then activates it, so enable-time logic
 * sees complete components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stores;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : EngineTest
{
	/// <summary>
	/// Simulates one Escape press, held for a single step.
	/// </summary>
	static void Escape()
	{
		EngineHost.KeysDown.Add(KeyCode.Escape);
		EngineHost.Step();
	}

	static AndroidBackButtonQueue BackQueue()
	{
		GameObject go = new GameObject("Back");
		// The object is built inactive so the quit dialogue is assigned before the queue's enable
		// logic runs. The dialogue starts hidden so the test can see it appear.
		go.SetActive(false);
		AndroidBackButtonQueue queue = go.AddComponent<AndroidBackButtonQueue>();
		go.AddComponent<TimeBooster>();
		queue.confirmQuitDialogue = new GameObject("Quit?");
		queue.confirmQuitDialogue.SetActive(false);
		go.SetActive(true);
		return queue;
	}

	static GameObject BackButton(string name, List<string> pressed)
	{
		GameObject go = ShelfTests.UI(name, null, typeof(Image));
		go.SetActive(false);
		// Each press records the button's name, so the order of presses can be compared.
		go.AddComponent<Button>().onClick.AddListener(() => pressed.Add(name));
		go.AddComponent<BackButtonRegister>();
		go.SetActive(true);
		return go;
	}

	static UIMenu Menu()
	{
		GameObject go = ShelfTests.UI("Menu", null, typeof(Canvas));
		go.SetActive(false);
		UIMenu menu = go.AddComponent<UIMenu>();
		menu.canvasScaler = go.AddComponent<CanvasScaler>();
		menu.canvasRect = (RectTransform)go.transform;
		go.SetActive(true);
		return menu;
	}

	[Fact]
	public void EscapePressesTheNewestBackButtonElsePausesAndAsksToQuit()
	{
		AndroidBackButtonQueue queue = BackQueue();
		List<string> pressed = new List<string>();
		GameObject a = BackButton("a", pressed), b = BackButton("b", pressed);
		// Trace: b was enabled last, so it is pressed first. Re-enabling a moves it to the top, so
		// a is pressed next. Disabling a removes it, so b is pressed again. While buttons remain,
		// time keeps running at 1.
		Escape();
		a.SetActive(false);
		a.SetActive(true);
		Escape();
		a.SetActive(false);
		Escape();
		Assert.Equal(new[] { "b", "a", "b" }, pressed);
		Assert.False(queue.confirmQuitDialogue.activeSelf);
		Assert.Equal(1, Time.timeScale);

		Object.Destroy(b);
		// Destroy takes effect at the end of the frame, so one frame passes before Escape finds
		// the queue empty.
		Frames(1);
		Escape();
		Assert.Equal(3, pressed.Count);
		Assert.True(queue.confirmQuitDialogue.activeSelf);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void QuitAppQuitsAndTimeBoosterScalesTime()
	{
		AndroidBackButtonQueue queue = BackQueue();
		TimeBooster booster = queue.GetComponent<TimeBooster>();
		// Multipliers compound: 0.5 × 0.5 gives 0.25, and reset returns the time scale to 1.
		booster.MultiplyTimescale(0.5f);
		booster.MultiplyTimescale(0.5f);
		Assert.Equal(0.25f, Time.timeScale);
		booster.ResetTimescale();
		Assert.Equal(1, Time.timeScale);
		queue.QuitApp();
		Assert.True(EngineHost.Quit);
	}

	[Theory]
	[InlineData(1024, 768, 132, 768)]
	[InlineData(2048, 1536, 264, 768)]
	[InlineData(768, 1024, 132, 1024)]
	[InlineData(3072, 3072, 300, 768)]
	[InlineData(1920, 1080, 480, 500)]
	[InlineData(1920, 1080, 0, 768)]
	[InlineData(1280, 800, 214, 768)]
	[InlineData(1280, 800, 215, 500)]
	public void CanvasReferenceHeightFollowsTheScreen(int width, int height, float dpi, float reference)
	{
		EngineHost.ScreenWidth = width;
		EngineHost.ScreenHeight = height;
		EngineHost.Dpi = dpi;
		UIMenu menu = Menu();
		Assert.Equal(new Vector2(800, reference), menu.canvasScaler.referenceResolution);
		Assert.Equal(reference, UIMenu.canvasSize.y);
		Assert.Equal(width * reference / height, UIMenu.canvasSize.x, 2);
		Vector2 canvas = menu.ScreenPosToCanvasPos(new Vector2(100, 50));
		Assert.Equal(100 * reference / height, canvas.x, 3);
		Assert.Equal(50 * reference / height, canvas.y, 3);
	}

	[Fact]
	public void GenericMessageShowsOnTheMenuAndClosesOnTap()
	{
		UIMenu menu = Menu();
		GameObject prefab = ShelfTests.UI("Message", null, typeof(GenericMessage));
		prefab.GetComponent<GenericMessage>().messageText = ShelfTests.UI("Text", prefab.transform, typeof(Text)).GetComponent<Text>();
		menu.genericMessagePrefab = EngineHost.MakePrefab(prefab);
		// ShowMessage is static, so it reaches the menu built above without being passed it, and
		// the message lands under that menu's canvas rect.
		GenericMessage message = GenericMessage.ShowMessage("Hello");
		Assert.Same(menu.canvasRect, message.transform.parent);
		Assert.Equal("Hello", message.messageText.text);
		message.FadeTapped();
		// The tap starts the closing, and one step later the object is destroyed. Unity's
		// overloaded bool check then reports it as false.
		EngineHost.Step();
		Assert.False(message);
	}

	[Fact]
	public void AnimateInPopsToTheScaleThatCancelsItsParents()
	{
		// With time scale 0 the pop still advances, so the animation does not depend on scaled
		// time.
		Time.timeScale = 0;
		GameObject parent = ShelfTests.UI("Scaled", null);
		parent.transform.localScale = Vector3.one * 2;
		GameObject go = ShelfTests.UI("Popup", parent.transform);
		go.SetActive(false);
		go.AddComponent<AnimateIn>().localScaleAffector = (RectTransform)parent.transform;
		// Running twice shows that re-enabling restarts the animation from the same start scale.
		for (int run = 0; run < 2; run++)
		{
			go.SetActive(false);
			go.SetActive(true);
			// The parent doubles the scale, so the target local scale is 1/2 = 0.5. The pop starts
			// at 0.335, overshoots past 0.505 and settles at exactly 0.5.
			Assert.Equal(0.335f, go.transform.localScale.x, 3);
			Assert.True(Peak(() => go.transform.localScale.x, 25) > 0.505f);
			Assert.Equal(Vector3.one * 0.5f, go.transform.localScale);
		}
	}

	[Fact]
	public void MultiImageButtonTintsEveryGraphicOfItsGroup()
	{
		GameObject group = ShelfTests.UI("Group", null);
		Text label = ShelfTests.UI("Label", group.transform, typeof(Text)).GetComponent<Text>();
		Image icon = ShelfTests.UI("Icon", group.transform, typeof(Image)).GetComponent<Image>();
		MultiImageButton button = icon.gameObject.AddComponent<MultiImageButton>();
		ColorBlock colors = button.colors;
		colors.normalColor = Color.green;
		colors.disabledColor = Color.red;
		button.colors = colors;
		// Setting the colours already tints the sibling label, so the button colours every graphic
		// under the shared parent, not only its own image.
		Assert.Equal(Color.green, label.color);
		button.interactable = false;
		Assert.Equal(Color.red, label.color);
		Assert.Equal(Color.red, icon.color);
		// Nothing is asserted after switching to sprite swap; the test only requires that this
		// does not throw.
		button.transition = Selectable.Transition.SpriteSwap;
	}

	[Fact]
	public void MicrophoneHintPulsesTheMouthAndWaves()
	{
		GameObject go = ShelfTests.UI("Hint", null);
		go.SetActive(false);
		MicrophoneAnimatedHint hint = go.AddComponent<MicrophoneAnimatedHint>();
		RectTransform[] parts = new RectTransform[3];
		for (int j = 0; j < 3; j++) parts[j] = (RectTransform)ShelfTests.UI("Part", go.transform).transform;
		hint.mouthRect = parts[0];
		hint.waveRect1 = parts[1];
		hint.waveRect2 = parts[2];
		go.SetActive(true);
		// Low starts above any scale and high below, so the first sample sets both. After 60 steps
		// the rounded extremes are 0.5–0.9 for the mouth and 0.85–1 and 0.9–1 for the two waves.
		float[] low = { 9, 9, 9 }, high = { 0, 0, 0 };
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Step();
			for (int j = 0; j < 3; j++)
			{
				low[j] = Mathf.Min(low[j], parts[j].localScale.x);
				high[j] = Mathf.Max(high[j], parts[j].localScale.x);
			}
		}
		Assert.Equal(new[] { 0.5f, 0.85f, 0.9f }, low.Select(v => (float)Math.Round(v, 2)));
		Assert.Equal(new[] { 0.9f, 1f, 1f }, high.Select(v => (float)Math.Round(v, 2)));
	}

	[Fact]
	public void MarketingMessagePausesTheGameUntilDismissedAfterTenSeconds()
	{
		// The probe records, in order, the flags passed to the camera input. The message sets
		// false when it pauses and true when it closes.
		InputProbe input = GateTests.MainCamera();
		SwrveInAppMessageListenerImpl.Init();
		STMarketingMessage message = new STMarketingMessage("offer");
		message.Show(SwrveInAppMessageListenerImpl.Instance);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(new[] { false }, input.calls);
		// At 9.9 s the message is still up. 0.2 s later it has passed ten seconds and closes
		// itself, restoring time and input even though time scale is 0.
		EngineHost.Run(9.9f);
		Assert.True(message.IsShowing);
		EngineHost.Run(0.2f);
		Assert.False(message.IsShowing);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(new[] { false, true }, input.calls);
	}

	[Fact]
	public void AppStoreButtonOpensTheParentGateForItsUrl()
	{
		GameObject go = new GameObject("Marketing");
		go.SetActive(false);
		SwrveInAppMessageMarketingController controller = go.AddComponent<SwrveInAppMessageMarketingController>();
		controller._parentGatePrefab = EngineHost.MakePrefab(GateTests.Gate(null));
		go.SetActive(true);
		EngineHost.Step();
		STMarketingMessage message = new STMarketingMessage("offer");
		message.Show(SwrveInAppMessageListenerImpl.Instance);
		// A Web button keeps the message open and opens no gate. Only the AppStore prefix closes
		// the message and opens the gate, with the text after the prefix as the product url.
		message.PressCustomButton("Web_http://x");
		Assert.True(message.IsShowing);
		Assert.Null(Object.FindObjectOfType<BookShelfParentGate>());
		message.PressCustomButton("AppStore_http://x");
		Assert.False(message.IsShowing);
		Assert.Equal("http://x", Object.FindObjectOfType<BookShelfParentGate>().product.url);

		// With no prefab, the controller logs an error instead of opening a gate.
		controller._parentGatePrefab = null;
		controller.ShowParentGate("y");
		Assert.Contains("Error: parent gate prefab is null", EngineHost.Errors);
	}

	[Theory]
	[InlineData(null, true)]
	[InlineData(-47.0, false)]
	[InlineData(-49.0, true)]
	public void ControllerSendsItsTriggerAfterTwoMinutesAtMostEvery48Hours(double? savedHoursAgo, bool sent)
	{
		// No saved time, or a time 49 hours ago, lets the trigger fire. A time 47 hours ago falls
		// inside the 48-hour window and blocks it.
		if (savedHoursAgo != null) PlayerPrefs.SetString("LastSwrveMessageTriggerTime", DateTime.Now.AddHours(savedHoursAgo.Value).ToString());
		new GameObject("Marketing").AddComponent<SwrveInAppMessageMarketingController>();
		// Nothing is sent before 120 s, and the extra second crosses the two-minute mark.
		EngineHost.Run(119.9f);
		Assert.Empty(STAnalyticsEvent.Sent);
		EngineHost.Run(1);
		Assert.Equal(sent ? new[] { "InAppMessageMarketingTrigger" } : new string[0], STAnalyticsEvent.Sent.Select(e => e.Name));
		// When the trigger is sent, the saved time is renewed to now. When it is blocked, the
		// older saved time stays, which is under 48 hours old.
		Assert.True((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastSwrveMessageTriggerTime"))).TotalHours < (sent ? 0.01 : 48));
	}
}
