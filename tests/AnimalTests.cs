/*
 * Drives the engine by frames and timed runs to check the animals around the level's bear. Each
 * tap lands on the screen point of an animal's collider centre, and the test then checks the
 * played shots, animator flags, particle rates, follower targets, end-area placement and hint
 * timing. Joined gives most tests a duck that already follows the bear. Targets steps one frame,
 * then compares Follower.allFollowers with the expected line.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The animals with the bear: taps, the line of followers, the end area, the hints.</summary>
public class AnimalTests : EngineTest
{
	/// <summary>The level's bear and camera with a duck following the bear.</summary>
	static Duck Joined(Vector3 at)
	{
		ActivityTests.Scene();
		Duck duck = Level.MakeDuck(at);
		Frames(1);
		duck.FollowBear();
		return duck;
	}

	static void TapOn(Animal animal)
	{
		// WorldTests.On projects the collider's world-space centre to a screen point, and Tap
		// holds that point for one frame and lifts it on the next.
		Vector2 p = WorldTests.On(animal.GetComponent<Collider>().bounds.center);
		Tap(p.x, p.y);
	}

	[Fact]
	public void TappingAFollowingAnimalSingsWithItsOneShotAndANoteThatFadesAfter()
	{
		Duck duck = Joined(new Vector3(2, 0, 2));
		EngineHost.Run(2);
		Vector2 p = WorldTests.On(duck.mainCollider.bounds.center);
		// The duck is held down for 0.4 seconds before the real tap, and no shot plays for it, so
		// only a short tap makes the animal sing.
		EngineHost.TouchDown(0, p);
		EngineHost.Run(0.4f);
		EngineHost.TouchUp(0);
		Frames(1);
		Assert.Empty(ActivityTests.Shots());

		TapOn(duck);
		Assert.Equal(new[] { "duck_tap" }, ActivityTests.Shots());
		Assert.True(duck.animator.GetBool("OneShot"));
		Assert.True(HintManager.Instance.OneShotTappingFiguredOut);
		// The spawned note starts on the duck's shared noteMaterial. The fade is then read through
		// note.material: at 1.2 seconds the note's alpha is between 0.2 and 0.8 while the shared
		// material keeps alpha 1. By 1.6 seconds the note is destroyed.
		Renderer note = duck.noteParentTransform.GetComponentInChildren<NoteParticle>().GetComponent<Renderer>();
		Assert.Same(duck.noteMaterial, note.sharedMaterial);
		EngineHost.Run(1.2f);
		Assert.InRange(note.material.color.a, 0.2f, 0.8f);
		Assert.Equal(1, duck.noteMaterial.color.a);
		EngineHost.Run(0.4f);
		Assert.True(note == null);
	}

	[Fact]
	public void PartyTapsBurstConfettiNineBurstsLightTheStarsAndTheBearLooksUpThenAtAFollower()
	{
		ActivityTests.Scene();
		Bear bear = ActivityTests.bear;
		Duck duck = Level.MakeDuck(new Vector3(2, 0, 2));
		EndArea end = Level.MakeEndArea(new Vector3(10, 0, 0), bear, duck);
		Animal[] others = new Animal[8];
		for (int i = 0; i < 8; i++)
		{
			others[i] = new GameObject("Animal").AddComponent<Animal>();
			others[i].particleSystem = others[i].gameObject.AddComponent<ParticleSystem>();
		}
		Frames(1);
		duck.FollowBear();
		bear.LevelEndMode();
		duck.state = Animal.State.EndArea;
		duck.transform.position = duck.endSeqRefTransform.position;
		duck.customAudioClip = ActivityTests.Clip("my_voice");
		EngineHost.Run(3);

		TapOn(duck);
		Assert.Equal(new[] { "my_voice" }, ActivityTests.Shots());
		Assert.Equal(2, duck.particleSystem.emissionRate);
		EngineHost.Run(2.1f);
		Assert.Equal(1, duck.particleSystem.emissionRate);
		// Bursts from the eight extra animals leave the stars off. The duck's next tap is the
		// ninth burst and turns the stars on for about two seconds.
		foreach (Animal animal in others)
			animal.DoParticles(2);
		Assert.False(end.starParticles.emission.enabled);
		TapOn(duck);
		Assert.True(end.starParticles.emission.enabled);
		EngineHost.Run(2.1f);
		Assert.False(end.starParticles.emission.enabled);
		EngineHost.Run(4);
		Assert.Equal(0, duck.particleSystem.emissionRate);
		Assert.False(duck.spawningConfettis);

		// A tap on the bear first points the look target upward (y between 8 and 11.5). After 1.6
		// seconds it points at the follower, and three seconds later it returns to Vector3.zero.
		TapOn(bear);
		Assert.Equal("bear_tap", ActivityTests.Shots().Last());
		Assert.InRange(LookingManager.Instance.PointOfInterest.y, 8, 11.5f);
		EngineHost.Run(1.6f);
		Assert.Equal(duck.transform.position, LookingManager.Instance.PointOfInterest);
		EngineHost.Run(3);
		Assert.Equal(Vector3.zero, LookingManager.Instance.PointOfInterest);
		Assert.Empty(EngineHost.Errors);
	}

	static void Targets(Duck[] line, params float[] expected)
	{
		Frames(1);
		Assert.Equal(line.Select(d => d.followScript), Follower.allFollowers);
		Assert.Equal(expected, line.Select(d => d.followScript.targetXPosition).ToArray());
	}

	[Fact]
	public void FollowersJoinOnTheirSideSpacedFromTheBearAndMoveOnlyPastTheDeadZone()
	{
		Duck a = Joined(new Vector3(0, 0, 2));
		Bear bear = ActivityTests.bear;
		Duck b = Level.MakeDuck(new Vector3(3, 0, 2)), c = Level.MakeDuck(new Vector3(-8, 0, 2));
		b.followScript.spacing = 2;
		// With the bear at -1, a alone targets -2.75, which is 1.75 from the bear. Once b (spacing
		// 2) joins with the bear at 2 facing +x, b is nearest at -0.25, which is 2.25 from the
		// bear, and a is 1.5 further at -1.75.
		Targets(new[] { a }, -2.75f);
		Assert.Equal(new Vector3(-1, 0, 0), bear.transform.position);
		b.FollowBear();
		Assert.Equal(new Vector3(2, 0, 0), bear.transform.position);
		Assert.Equal(90, bear.transform.eulerAngles.y, 3);
		Assert.Equal(new Vector3(-0.25f, 0, 0), b.transform.position);
		Targets(new[] { a, b }, -1.75f, -0.25f);

		bear.transform.position = new Vector3(-5, 0, 0);
		Targets(new[] { a, b }, -3.25f, -1.75f);
		// c joins from x -8, on the other side. The bear and a turn to 270 degrees, c goes first
		// in the line, and followerIndex is renumbered 0, 1, 2.
		c.FollowBear();
		Assert.Equal(270, bear.transform.eulerAngles.y, 3);
		Assert.Equal(270, a.transform.eulerAngles.y, 3);
		Targets(new[] { c, a, b }, -7.25f, -6.25f, -4.75f);
		Assert.Equal(new[] { 0, 1, 2 }, Follower.allFollowers.Select(f => f.followerIndex));

		// With the bear at -8, all three targets stay where they were. At -10 each target shifts
		// by -1. Back at 0 each target shifts by +3.5 from there.
		bear.transform.position = new Vector3(-8, 0, 0);
		Targets(new[] { c, a, b }, -7.25f, -6.25f, -4.75f);
		bear.transform.position = new Vector3(-10, 0, 0);
		Targets(new[] { c, a, b }, -8.25f, -7.25f, -5.75f);
		bear.transform.position = Vector3.zero;
		Targets(new[] { c, a, b }, -4.75f, -3.75f, -2.25f);
		EngineHost.Run(6);
		Assert.All(new[] { c, a, b }, d => Assert.InRange(d.transform.position.x - d.followScript.targetXPosition, -0.3f, 0.3f));
		Assert.Equal(0, c.animator.GetFloat("speed"));
	}

	[Fact]
	public void BearWithFollowersEntersTheEndAreaAndThePartyStarts()
	{
		ActivityTests.Scene();
		Bear bear = ActivityTests.bear;
		Duck duck = Level.MakeDuck(new Vector3(2, 0, 2)), locked = Level.MakeDuck(new Vector3(6, 0, 2));
		locked.name = "Locked";
		locked.renderers = locked.GetComponentsInChildren<Renderer>();
		locked.lockedMaterials = new[] { new Material(Shader.Find("Grey")) };
		// The IAP object stays inactive while lockedAnimals and products are filled, so both are
		// in place when the component wakes on activation.
		GameObject store = new GameObject("IAP");
		store.SetActive(false);
		IAPManager iap = store.AddComponent<IAPManager>();
		iap.lockedAnimals.Add(locked);
		iap.products = new[] { new IAPManager.MyProduct { name = "all" } };
		store.SetActive(true);
		Animal idle = new GameObject("Horse").AddComponent<Animal>();
		idle.name = "Horse";
		EndArea end = Level.MakeEndArea(new Vector3(10, 0, 0), bear, duck, locked, idle);
		Renderer fade = CameraBehaviour.Instance.fadeRenderer;
		MusicManager music = ActivityTests.music;
		Frames(1);
		// With no follower, the bear at x 9 stays interactable and starts nothing. It is then
		// moved back before the real entry.
		bear.transform.position = new Vector3(9, 0, 0);
		Frames(1);
		Assert.True(bear.interactable);
		bear.transform.position = Vector3.zero;
		Frames(1);

		duck.FollowBear();
		bear.transform.position = new Vector3(9, 0, 0);
		Frames(1);
		Assert.False(bear.interactable);
		Assert.True(fade.gameObject.activeSelf);
		EngineHost.Run(0.55f);
		WorldTests.Close(end.camRefTransform.position, Camera.main.transform.position);
		WorldTests.Close(end.camRefTransform.eulerAngles, Camera.main.transform.eulerAngles);
		Assert.True(music.partyAudioSource.isPlaying);
		Assert.Equal(Animal.State.DND, duck.state);
		Assert.Equal(bear.endSeqRefTransform.position, bear.transform.position);
		Assert.Equal(Animal.State.EndArea, bear.state);
		Assert.True(bear.animator.GetBool("isInEndArea"));
		Assert.Equal(Vector3.one * 1.3f, bear.transform.localScale);
		Assert.Equal(locked.endSeqRefTransform.position, locked.transform.position);
		Assert.True(locked.animator.GetBool("ToIdle"));
		Assert.All(locked.renderers, r => Assert.Equal("Grey", r.material.name));
		// Exactly one analytics event is sent. Its parameters are keyed by animal name and read
		// true, true and false for Duck, Locked and Horse.
		STAnalyticsEvent sent = STAnalyticsEvent.Sent.Single();
		Assert.Equal("End area entered", sent.Name);
		Assert.Equal(new object[] { true, true, false }, new[] { "Duck", "Locked", "Horse" }.Select(n => sent.Parameters[n]));

		EngineHost.Run(2.5f);
		Assert.Equal(Animal.State.EndArea, duck.state);
		WorldTests.Close(duck.endSeqRefTransform.position, duck.transform.position);
		Assert.False(fade.gameObject.activeSelf);
		Assert.Equal(1, music.partyAudioSource.volume);
		Assert.False(music.audioSource.isPlaying);
		EngineHost.Run(2.5f);
		Assert.True(HintManager.Instance.handIcon.gameObject.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TapHintsComeFiveSecondsOnThenEveryTenUntilFiguredOutWhichIsKept()
	{
		Duck duck = Joined(new Vector3(2, 0, 2));
		HintManager hints = HintManager.Instance;
		GameObject hand = hints.handIcon.gameObject;
		// Timeline from this call: the hand is hidden at 4.9 s and shown by 6.4 s over the duck's
		// collider, within one canvas unit. It is hidden again at 9.4 s and shown again by 16.4 s.
		hints.CheckForOneShotTapHint();
		EngineHost.Run(4.9f);
		Assert.False(hand.activeSelf);
		EngineHost.Run(1.5f);
		Assert.True(hand.activeSelf);
		WorldTests.Close(UIMenu.Instance.ScreenPosToCanvasPos(WorldTests.On(duck.mainCollider.bounds.center)), hints.handIcon.rectTransform.anchoredPosition, 1);
		EngineHost.Run(3);
		Assert.False(hand.activeSelf);
		EngineHost.Run(7);
		Assert.True(hand.activeSelf);
		hints.OneShotTappingFiguredOut = true;
		Assert.False(hand.activeSelf);
		EngineHost.Run(12);
		Assert.False(hand.activeSelf);

		// A fresh HintManager reads the flag back after one frame. ResetHints then stores 0, which
		// GetInt's default of 1 would otherwise mask.
		HintManager again = Level.MakeHints(UIMenu.Instance);
		Frames(1);
		Assert.True(again.OneShotTappingFiguredOut);
		again.ResetHints();
		Assert.Equal(0, PlayerPrefs.GetInt("OneShotTappingFiguredOut", 1));
	}

	[Fact]
	public void RecordingHintWaitsForTapsThenPopsUpThenRepeatsUntilFiguredOut()
	{
		Duck duck = Joined(new Vector3(2, 0, 2));
		HintManager hints = HintManager.Instance;
		hints.CheckForRecordingHint();
		EngineHost.Run(5);
		Assert.False(hints.recordingHintPopup.activeSelf);
		hints.OneShotTappingFiguredOut = true;
		// Once taps are figured out, the popup and the follower's hint icon appear within 4.5
		// seconds. The popup's first button becomes interactable only 3.5 seconds later.
		EngineHost.Run(4.5f);
		Assert.True(hints.recordingHintPopup.activeSelf);
		Assert.True(duck.followScript.hintIconGO.activeSelf);
		Assert.False(hints.recordHintPopupButtons[0].interactable);
		EngineHost.Run(3.5f);
		Assert.True(hints.recordHintPopupButtons[0].interactable);
		Assert.Equal(((RectTransform)duck.followScript.hintIconGO.transform).anchoredPosition, hints.handIcon.rectTransform.anchoredPosition);

		Tap(512, 200);
		Assert.False(hints.recordingHintPopup.activeSelf);
		EngineHost.Run(4);
		Assert.True(hints.micGroup.gameObject.activeSelf);
		// Clearing the flag and setting it again sends no second analytics event, because Single
		// requires exactly one.
		hints.RecordingFiguredOut = true;
		Assert.False(hints.micGroup.gameObject.activeSelf);
		hints.RecordingFiguredOut = false;
		hints.RecordingFiguredOut = true;
		Assert.Equal("RecordingFiguredOut", STAnalyticsEvent.Sent.Single().Name);
		EngineHost.Run(12);
		Assert.False(hints.handIcon.gameObject.activeSelf);
		hints.ResetHints();
		Assert.Equal(0, PlayerPrefs.GetInt("RecordingFiguredOut", 1));
	}
}
