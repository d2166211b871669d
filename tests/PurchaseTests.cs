/*
 * Runs the unlock-all purchase end to end in a meadow scene. Tapping a locked animal opens the
 * purchase panel, a panel button opens a swipe parent gate, and passing the gate buys or restores
 * through the store double. The double's static flags decide whether purchases pay, hang or fail.
 * Shop registers itself as the level's builder, so reloading rebuilds the same scene. Results show
 * up as animal state, materials, messages and the saved unlock flag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests : EngineTest
{
	const string UnlockAll = "com.privetec.brownbear.unlockall";

	/// <summary>The meadow with the duck for sale: the store, its panel, the parent gate and the message.</summary>
	static void Shop()
	{
		// Registering Shop as the builder for the level name means LoadLevel rebuilds this setup.
		// The first test relies on that after it reloads.
		EngineHost.RegisterLevel(Level.Name, Shop);
		// Clearing the static store controller and the price makes each test start with an
		// uninitialised store and a label without a price.
		IAPManager.iapStoreController = null;
		UnityPurchasing.SetPrice(UnlockAll, null);
		Duck duck = RecordingTests.Meadow();
		duck.renderers = duck.GetComponentsInChildren<Renderer>();
		duck.lockedMaterials = new[] { new Material(Shader.Find("Locked")), new Material(Shader.Find("Locked")) };
		UIMenu ui = UIMenu.Instance;

		GameObject message = new GameObject("Message", typeof(RectTransform));
		message.SetActive(false);
		message.AddComponent<GenericMessage>().messageText = message.AddComponent<Text>();
		ui.genericMessagePrefab = EngineHost.MakePrefab(message);
		message.SetActive(true);

		GameObject gate = new GameObject("Gate", typeof(RectTransform));
		gate.SetActive(false);
		SwipeGate swipe = gate.AddComponent<SwipeGate>();
		swipe.panelRectTransform = (RectTransform)gate.transform;
		swipe.instructionText = gate.AddComponent<Text>();
		swipe.swipeLeftKey = "BookshelfGateSwipeLeft";
		swipe.swipeUpKey = "BookshelfGateSwipeUp";
		swipe.swipeRightKey = "BookshelfGateSwipeRight";
		swipe.swipeDownKey = "BookshelfGateSwipeDown";
		// Passing the gate fades it out, the same as tapping it away.
		swipe.onPass.AddListener(swipe.FadeTapped);
		EngineHost.MakePrefab(gate);
		gate.SetActive(true);

		GameObject go = new GameObject("IAP");
		go.SetActive(false);
		IAPManager iap = go.AddComponent<IAPManager>();
		iap.lockedAnimals.Add(duck);
		iap.products = new[] { new IAPManager.MyProduct { name = UnlockAll } };
		iap.iapGatePrefab = gate;
		iap.iapPanel = new GameObject("IAPPanel", typeof(RectTransform));
		iap.iapPanel.SetActive(false);
		iap.iapPanel.transform.SetParent(ui.canvasRect, false);
		IAPWindow window = iap.iapPanel.AddComponent<IAPWindow>();
		window.mainMenuRect = (RectTransform)iap.iapPanel.transform;
		window.buyAllText = RecordingTests.Part<Text>(iap.iapPanel);
		go.SetActive(true);
	}

	static Duck TapLocked()
	{
		// Checks that the duck starts locked with the locked material, then taps its screen
		// position to open the panel.
		Duck duck = (Duck)IAPManager.Instance.lockedAnimals[0];
		Assert.Equal(Animal.State.Locked, duck.state);
		Assert.Equal("Locked", duck.renderers[0].material.name);
		Vector2 at = RecordingTests.At(duck);
		Tap(at.x, at.y);
		Assert.True(IAPManager.Instance.iapPanel.activeSelf);
		return duck;
	}

	/// <summary>A button of the panel, then the swipe the parent gate asks for.</summary>
	static void PassGate(System.Action button)
	{
		button();
		// The gate picks one of four swipe directions when its instruction rolls. The listener
		// captures that index, one frame lets the roll happen, and a 300 px swipe in the matching
		// direction follows.
		int rolled = 0;
		Object.FindObjectOfType<SwipeGate>().onInstructionRolled.AddListener(d => rolled = (int)d);
		Frames(1);
		GateTests.Swipe(new[] { Vector2.left, Vector2.up, Vector2.right, Vector2.down }[rolled] * 300);
	}

	static string Message()
	{
		return Object.FindObjectsOfType<GenericMessage>().Last().messageText.text;
	}

	[Fact]
	public void PaidUnlockBringsTheAnimalsToThePartyWithTheirMusicAndIsKept()
	{
		Shop();
		Frames(2);
		IAPManager iap = IAPManager.Instance;
		Duck duck = TapLocked();
		Assert.Equal("Unlock all", iap.iapPanel.GetComponentInChildren<Text>().text);

		// Because the bear is already in the end area, the unlocked duck joins it there instead of
		// going idle.
		Bear.Instance.state = Animal.State.EndArea;
		UnityPurchasing.PayNextPurchases = true;
		PassGate(iap.TappedOnUnlockAll);
		Assert.False(iap.iapPanel.activeSelf);
		Assert.Empty(Object.FindObjectsOfType<GenericMessage>());
		Assert.Equal(Animal.State.EndArea, duck.state);
		Assert.Equal("DuckBody (Instance)", duck.renderers[0].material.name);
		// Three seconds later the duck's song plays as a joined loop and one note hangs under the
		// duck.
		EngineHost.Run(3);
		Assert.Contains(MusicManager.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "duck_song_full");
		Assert.Equal(1, duck.noteParentTransform.childCount);

		// The store keeps the receipt: restoring unlocks and closes the panel.
		iap.iapPanel.SetActive(true);
		// The store still holds the receipt, so restoring closes the panel without errors.
		iap.TappedOnRestore();
		Assert.False(iap.iapPanel.activeSelf);
		Assert.Empty(EngineHost.Errors);

		// Paying is switched off before reloading. The duck therefore comes back idle with its
		// normal shared material only because the unlock was kept.
		UnityPurchasing.PayNextPurchases = false;
		GameController.Instance.LoadLevel(Level.Name);
		Frames(2);
		duck = Object.FindObjectOfType<Duck>();
		Assert.Equal(Animal.State.Idle, duck.state);
		Assert.Equal("DuckBody", duck.renderers[0].sharedMaterial.name);
	}

	[Fact]
	public void UnpaidRestoreAndPurchaseInProgressLeaveTheAnimalsLocked()
	{
		Shop();
		IAPManager iap = IAPManager.Instance;
		Frames(2);
		// With a price set, the panel label appends the price to its text.
		UnityPurchasing.SetPrice(UnlockAll, "0,99 €");
		Duck duck = TapLocked();
		Assert.Equal("Unlock all for 0,99 €", iap.iapPanel.GetComponentInChildren<Text>().text);

		// Nothing bought yet: restoring asks to buy, through the gate.
		UnityPurchasing.HoldPurchases = true;
		PassGate(iap.TappedOnRestore);
		Assert.Equal("Purchase in progress...", Message());
		int messages = Object.FindObjectsOfType<GenericMessage>().Length;
		iap.TappedOnUnlockAll();
		Frames(1);
		Assert.Null(Object.FindObjectOfType<SwipeGate>());
		Assert.Equal(messages, Object.FindObjectsOfType<GenericMessage>().Length);

		UnityPurchasing.HoldPurchases = false;
		// Releasing the hold lets the pending purchase fail with the decline reason and the
		// standard text. The duck stays locked and the saved flag stays 0.
		Frames(2);
		Assert.Equal("PaymentDeclined\nThe purchase could not be completed.", Message());
		Assert.Equal(Animal.State.Locked, duck.state);
		Assert.Equal(0, PlayerPrefs.GetInt("IsUnlockedAll"));
		// Resets the static price so later tests see none.
		UnityPurchasing.SetPrice(UnlockAll, null);
	}

	[Fact]
	public void OfflineTheStoreDoesNotAnswerSoNothingCanBeBoughtUntilTheDeviceIsOnline()
	{
		// Offline from the start, restore shows the failure message without opening a gate.
		// Unlock-all still goes through the gate before failing, which leaves two failure
		// messages.
		EngineHost.InternetReachability = NetworkReachability.NotReachable;
		Shop();
		Frames(5);
		IAPManager iap = IAPManager.Instance;
		TapLocked();
		iap.TappedOnRestore();
		Assert.Equal("The purchase could not be completed.", Message());
		Assert.Null(Object.FindObjectOfType<SwipeGate>());
		PassGate(iap.TappedOnUnlockAll);
		GenericMessage[] messages = Object.FindObjectsOfType<GenericMessage>();
		Assert.Equal(2, messages.Length);
		Assert.All(messages, m => Assert.Equal("The purchase could not be completed.", m.messageText.text));

		// Once the device is reachable, one frame later restore opens the gate again.
		EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Frames(1);
		iap.TappedOnRestore();
		Assert.NotNull(Object.FindObjectOfType<SwipeGate>());
	}

	[Fact]
	public void ReplayLoadsTheLevelAgainWithAnEmptyLine()
	{
		Level.Build();
		Frames(1);
		Duck duck = Object.FindObjectOfType<Duck>();
		// The duck joins the static follower list, and the reload must empty that list.
		duck.FollowBear();
		Assert.Single(Follower.allFollowers);
		GameController.Instance.LoadLevel(Level.Name);
		Frames(2);
		Assert.Contains(STAnalyticsEvent.Sent, e => e.Name == "Re-play button tapped");
		// The old duck is destroyed, so it compares equal to null only through Unity's overloaded
		// equality.
		Assert.True(duck == null);
		Assert.Equal(Animal.State.Idle, Object.FindObjectOfType<Duck>().state);
		Assert.Empty(Follower.allFollowers);
	}
}
