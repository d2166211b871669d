/*
 * Checks the book shelf's parent gate, the generic swipe gate and the no-internet notice. Each is
 * built inactive from UI pieces, its fields are filled, and it is then activated. Two-finger
 * swipes from Swipe either match the rolled direction and pass, or miss and shake the panel. A tap
 * outside the panel or Escape closes a gate. Rolled turns ParentGateGeneric.lastRoll into an index
 * for Keys and Moves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using GateInstructionType = SwipeGate.GateInstructionType;

/// <summary>Stands on the main camera in place of InputManager and records the popups' enableInput calls.</summary>
internal class InputProbe : MonoBehaviour
{
	/// <summary>
	/// Holds each call's argument in order. The notice test expects false when the notice opens and
	/// true after it is tapped.
	/// </summary>
	public List<bool> calls = new List<bool>();
	void enableInput(bool on) { calls.Add(on); }
}

public class GateTests : EngineTest
{
	// By GateInstructionType: Left, Up, Right, Down.
	static readonly string[] Keys = { "BookshelfGateSwipeLeft", "BookshelfGateSwipeUp", "BookshelfGateSwipeRight", "BookshelfGateSwipeDown" };
	/// <summary>
	/// Indexed like Keys: a 300 pixel move along one axis for each direction.
	/// </summary>
	static readonly Vector2[] Moves = { new Vector2(-300, 0), new Vector2(0, 300), new Vector2(300, 0), new Vector2(0, -300) };

	/// <summary>The direction ParentGateGeneric rolled last (its rolls 0..3 are Left, Down, Right, Up).</summary>
	static int Rolled() { return new[] { 0, 3, 2, 1 }[ParentGateGeneric.lastRoll]; }

	/// <summary>
	/// The MainCamera tag lets Camera.main find this object, and the returned probe catches
	/// enableInput calls sent to the camera.
	/// </summary>
	internal static InputProbe MainCamera()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		return cam.AddComponent<InputProbe>();
	}

	/// <summary>
	/// Centres the gate on the 1024 by 768 points used by the taps: (512, 384) falls on the panel
	/// and (50, 50) falls well off it.
	/// </summary>
	static RectTransform Panel(GameObject gate)
	{
		gate.transform.position = new Vector3(512, 384, 0);
		RectTransform panel = (RectTransform)ShelfTests.UI("Panel", gate.transform).transform;
		panel.sizeDelta = new Vector2(400, 300);
		return panel;
	}

	static Text Label(Transform parent) { return ShelfTests.UI("Text", parent, typeof(Text)).GetComponent<Text>(); }

	/// <summary>
	/// With messWithInput set, the notice turns input off through the camera when it opens and back
	/// on when it is tapped. Gate uses a prefab of this notice for the offline path.
	/// </summary>
	static GameObject Notice()
	{
		GameObject go = ShelfTests.UI("NoInternet", null);
		go.SetActive(false);
		NoInternet notice = go.AddComponent<NoInternet>();
		notice.panel = ShelfTests.UI("Panel", go.transform).transform;
		notice.noInternetMessageText = Label(notice.panel);
		notice.messWithInput = true;
		go.SetActive(true);
		return go;
	}

	/// <summary>The book shelf's parent gate, its 400x300 panel in the middle of the screen.</summary>
	internal static GameObject Gate(Product product)
	{
		// ParentGateGeneric is added before BookShelfParentGate, and every reference is assigned
		// before activation.
		GameObject go = ShelfTests.UI("Gate", null);
		go.SetActive(false);
		RectTransform panel = Panel(go);
		go.AddComponent<ParentGateGeneric>().panelRectTransform = panel;
		BookShelfParentGate gate = go.AddComponent<BookShelfParentGate>();
		gate.product = product;
		gate.parentsOnly = Label(panel);
		gate.instructions = Label(panel);
		gate.icon = ShelfTests.UI("Icon", ShelfTests.UI("Frame", panel).transform, typeof(RawImage)).GetComponent<RawImage>();
		gate.iconMaterial = new Material((Shader)null);
		gate.noInternetPrefab = EngineHost.MakePrefab(Notice());
		go.SetActive(true);
		return go;
	}

	static SwipeGate SwipeGate(List<GateInstructionType> rolls, bool reroll)
	{
		GameObject go = ShelfTests.UI("SwipeGate", null);
		go.SetActive(false);
		SwipeGate gate = go.AddComponent<SwipeGate>();
		gate.panelRectTransform = Panel(go);
		gate.instructionText = Label(gate.panelRectTransform);
		gate.swipeLeftKey = Keys[0];
		gate.swipeUpKey = Keys[1];
		gate.swipeRightKey = Keys[2];
		gate.swipeDownKey = Keys[3];
		gate.onInstructionRolled = new MyGateInstructionTypeEvent();
		gate.onInstructionRolled.AddListener(rolls.Add);
		gate.onPass = new UnityEvent();
		gate.rerollOnFail = reroll;
		go.SetActive(true);
		return gate;
	}

	/// <summary>Two fingers moved by the given amounts and lifted; then the frames for the verdict and a shake.</summary>
	internal static void Swipe(Vector2 move, Vector2? second = null)
	{
		// Two fingers 120 pixels apart move in five equal steps. The second finger follows
		// `second` when it is given and otherwise makes the same move. Four more frames follow the
		// lift, for the verdict and the start of a shake.
		Vector2 a = new Vector2(450, 384), b = new Vector2(570, 384);
		EngineHost.TouchDown(0, a);
		EngineHost.TouchDown(1, b);
		EngineHost.Step();
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.TouchMove(0, a + move * i / 5);
			EngineHost.TouchMove(1, b + (second ?? move) * i / 5);
			EngineHost.Step();
		}
		EngineHost.TouchUp(0);
		EngineHost.TouchUp(1);
		Frames(4);
	}

	[Fact]
	public void ShelfItemOpensItsGateWhichOpensThePageOnlineOrTheNoticeOffline()
	{
		LocalizationTests.French();
		MainCamera();
		Product book = ShelfTests.Product("Book", false);
		book.iconImage = new Texture2D(4, 4);
		BookShelfUnityUI shelf = ShelfTests.Shelf(book, ShelfTests.Product("App", false));
		shelf.parentGatePrefab = EngineHost.MakePrefab(Gate(null));
		shelf.gameObject.SetActive(true);
		EngineHost.Step();
		shelf.contentPanel.GetChild(0).GetComponent<BookShelfItem>().bookShelfItemClicked();
		EngineHost.Step();
		BookShelfParentGate gate = Object.FindObjectOfType<BookShelfParentGate>();
		Assert.Same(book, gate.product);
		Assert.Same(shelf.transform.parent, gate.transform.parent);
		Assert.Same(book.iconImage, gate.icon.material.mainTexture);
		Assert.Equal("icon_mask@2x", gate.icon.material.GetTexture("_Mask").name);
		Assert.Equal("Réservé aux parents", gate.parentsOnly.text);
		Assert.Equal(TextLocalization.GetString(Keys[Rolled()]), gate.instructions.text);
		Swipe(Moves[Rolled()]);
		// The matching swipe opens the product URL exactly once and destroys the gate, which had
		// been placed beside the shelf.
		Assert.Equal(new[] { "http://Book" }, EngineHost.OpenedUrls);
		Assert.False(gate);

		// When offline, the clicked item's gate has no icon object. A correct swipe opens no URL,
		// destroys the gate, and leaves a NoInternet notice beside the shelf.
		EngineHost.InternetReachability = NetworkReachability.NotReachable;
		shelf.contentPanel.GetChild(1).GetComponent<BookShelfItem>().bookShelfItemClicked();
		Frames(2);
		gate = Object.FindObjectOfType<BookShelfParentGate>();
		Assert.False(gate.icon);
		Swipe(Moves[Rolled()]);
		Assert.Single(EngineHost.OpenedUrls);
		Assert.False(gate);
		Assert.Same(shelf.transform.parent, Object.FindObjectOfType<NoInternet>().transform.parent);
	}

	[Fact]
	public void ParentGateRollsANewDirectionAndTheMatchingSwipePassesIt()
	{
		// Forcing each previous roll 0..3 shows that a new gate always rolls a different one.
		// OpenedUrls grows by one each round, so index last holds this round's URL.
		for (int last = 0; last < 4; last++)
		{
			ParentGateGeneric.lastRoll = last;
			GameObject gate = Gate(new Product { url = "u" + last });
			EngineHost.Step();
			Assert.NotEqual(last, ParentGateGeneric.lastRoll);
			Swipe(Moves[Rolled()]);
			Assert.Equal("u" + last, EngineHost.OpenedUrls[last]);
			Assert.False(gate);
		}
	}

	[Fact]
	public void WrongSwipesAndPanelTapsShakeTheParentGate()
	{
		GameObject gate = Gate(new Product { url = "u" });
		RectTransform panel = gate.GetComponent<ParentGateGeneric>().panelRectTransform;
		EngineHost.Step();
		// side swaps the move's components: for (300, 0) it is (0, 300). The misses are then a
		// reversed swipe, a 135 pixel swipe, a (300, 111) slanted swipe, a second finger going
		// sideways, and a tap on the panel. Each miss shakes the panel, which settles within 0.8
		// seconds.
		Vector2 move = Moves[Rolled()], side = new Vector2(move.y, move.x);
		System.Action[] misses = {
			() => Swipe(-move),
			() => Swipe(move * 0.45f),
			() => Swipe(move + side * 0.37f),
			() => Swipe(move, side),
			() => { Tap(512, 384); Frames(2); },
		};
		foreach (System.Action miss in misses)
		{
			miss();
			Assert.NotEqual(0, panel.anchoredPosition.x);
			EngineHost.Run(0.8f);
			Assert.Equal(0, panel.anchoredPosition.x);
		}
		Assert.Empty(EngineHost.OpenedUrls);
		Assert.True(gate);
	}

	[Fact]
	public void TapOutsideOrEscapeClosesTheParentGate()
	{
		GameObject gate = Gate(new Product());
		EngineHost.Step();
		// A drag that starts on the panel and ends off it, or the reverse, leaves the gate open.
		// Only a tap off the panel closes it.
		Drag(new Vector2(512, 384), new Vector2(50, 50));
		Drag(new Vector2(50, 50), new Vector2(512, 384));
		Assert.True(gate);
		Tap(50, 50);
		Assert.False(gate);

		gate = Gate(new Product());
		EngineHost.Step();
		EngineHost.KeysDown.Add(KeyCode.Escape);
		EngineHost.Step();
		Assert.False(gate);
	}

	[Fact]
	public void NoInternetNoticePopsInWithInputOffUntilTapped()
	{
		LocalizationTests.French();
		InputProbe input = MainCamera();
		// The notice is opened with timeScale at 0, yet it still pops in. Its scale goes from 0.75
		// to above 1.01 within 30 frames and settles at exactly 1. Closing it restores timeScale
		// to 1.
		Time.timeScale = 0;
		NoInternet notice = Notice().GetComponent<NoInternet>();
		EngineHost.Step();
		Assert.Equal(new[] { false }, input.calls);
		Assert.Equal("Pas de connexion Internet. Connectez-vous et réessayez.", notice.noInternetMessageText.text);
		Assert.Equal(0.75f, notice.panel.localScale.x, 3);
		Assert.True(Peak(() => notice.panel.localScale.x, 30) > 1.01f);
		Assert.Equal(Vector3.one, notice.panel.localScale);

		notice.fadeTapped();
		EngineHost.Step();
		Assert.False(notice);
		Assert.Equal(new[] { false, true }, input.calls);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SwipeGateShowsItsInstructionAndTheMatchingSwipeInvokesOnPass()
	{
		LocalizationTests.French();
		List<GateInstructionType> rolls = new List<GateInstructionType>();
		SwipeGate gate = SwipeGate(rolls, false);
		int passes = 0;
		gate.onPass.AddListener(() => passes++);
		EngineHost.Step();
		Assert.Single(rolls);
		Assert.StartsWith("Glissez deux doigts", gate.instructionText.text);
		Assert.Equal(TextLocalization.GetString(Keys[(int)rolls[0]]), gate.instructionText.text);
		Swipe(Moves[(int)rolls[0]]);
		Assert.Equal(1, passes);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SwipeGateMissShakesAndRerollsWhenSetAndATapOutsideClosesIt(bool reroll)
	{
		LocalizationTests.French();
		List<GateInstructionType> rolls = new List<GateInstructionType>();
		SwipeGate gate = SwipeGate(rolls, reroll);
		int passes = 0;
		gate.onPass.AddListener(() => passes++);
		EngineHost.Step();
		// The reversed swipe shakes the panel. After it settles, a tap on the panel shakes it
		// again.
		Swipe(-Moves[(int)rolls[0]]);
		Assert.NotEqual(0, gate.panelRectTransform.anchoredPosition.x);
		EngineHost.Run(0.8f);
		Tap(512, 384);
		Frames(2);
		Assert.NotEqual(0, gate.panelRectTransform.anchoredPosition.x);
		// Without reroll only the first roll exists. With reroll each of the two misses adds a
		// roll different from the one before, and the text follows the latest roll.
		Assert.Equal(reroll ? 3 : 1, rolls.Count);
		for (int i = 1; i < rolls.Count; i++) Assert.NotEqual(rolls[i - 1], rolls[i]);
		Assert.Equal(TextLocalization.GetString(Keys[(int)rolls[rolls.Count - 1]]), gate.instructionText.text);
		Assert.Equal(0, passes);
		Tap(50, 50);
		Assert.False(gate);
	}
}
