using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The play level, made from the game's classes as the engine makes it from the level file. Each
/// maker builds its objects inactive, sets their inspector fields, then activates them, so scripts
/// wake with their fields set, as they do when the engine loads a level. The floor is y 0, the
/// bear walks along z 0, the back wall is z 5.
/// </summary>
public static class Level
{
	/// <summary>The name GameController.LoadLevel is given to play again.</summary>
	public const string Name = "Meadow";

	/// <summary>Every clip name the scripts play, and the level's animals' clips.</summary>
	public static readonly string[] ClipNames =
	{
		"bb_bird_colour_01", "bb_bird_colour_02", "bb_duck_colour_01", "bb_duck_colour_02",
		"bb_horse_colour_01", "bb_horse_colour_02", "bb_horse_colour_03", "grass_bit_01",
		"ItemsGoToBin", "caterpillar_pop", "cat_song_full", "bear_tap", "duck_tap", "duck_song_full"
	};

	public static void Build()
	{
		EngineHost.RegisterLevel(Name, Build);
		MakeLocalization();
		MakeMusic();
		MakeGameController();
		UIMenu ui = MakeUI();
		MakeHints(ui);
		MakeFloor();
		Bear bear = MakeBear(new Vector3(-2, 0, 0));
		MakeCursor();
		MakeCamera(bear.transform);
		Duck duck = MakeDuck(new Vector3(2, 0, 2));
		MakeEndArea(new Vector3(10, 0, 0), bear, duck);
	}

	public static LocalizationScript MakeLocalization()
	{
		GameObject go = NewObject("Localization", null, Vector3.zero);
		LocalizationScript localization = go.AddComponent<LocalizationScript>();
		localization.xmlDoc = (TextAsset)Resources.Load("Strings", typeof(TextAsset));
		go.SetActive(true);
		return localization;
	}

	/// <summary>The music (playing from the start), the party loop and the effects; every clip is a
	/// silent second.</summary>
	public static MusicManager MakeMusic()
	{
		GameObject go = NewObject("Music", null, Vector3.zero);
		MusicManager music = go.AddComponent<MusicManager>();
		music.audioSource = go.AddComponent<AudioSource>();
		music.audioSource.clip = Clip("music");
		music.audioSource.loop = true;
		music.partyAudioSource = go.AddComponent<AudioSource>();
		music.partyAudioSource.clip = Clip("party_loop");
		music.sfxAudioSource = go.AddComponent<AudioSource>();
		music.clips = new AudioClip[ClipNames.Length];
		for (int i = 0; i < ClipNames.Length; i++)
			music.clips[i] = Clip(ClipNames[i]);
		go.SetActive(true);
		return music;
	}

	public static GameController MakeGameController()
	{
		GameObject go = NewObject("GameController", null, Vector3.zero);
		GameController controller = go.AddComponent<GameController>();
		go.SetActive(true);
		return controller;
	}

	/// <summary>The menu canvas (screen pixels, origin bottom left) with the recording trigger's
	/// mic, the recording panel and the delete button (top right); the hidden parts start inactive.</summary>
	public static UIMenu MakeUI()
	{
		GameObject go = NewUIObject("Canvas", null);
		go.AddComponent<Canvas>();
		UIMenu ui = go.AddComponent<UIMenu>();
		ui.canvasScaler = go.AddComponent<CanvasScaler>();
		ui.canvasRect = (RectTransform)go.transform;
		ui.recordingTriggerMicImage = NewUIObject("RecordingTriggerMic", go.transform).AddComponent<Image>();
		ui.recordingTriggerRadialImage = NewUIObject("Radial", ui.recordingTriggerMicImage.transform).AddComponent<Image>();
		ui.recordingTriggerMicImage.gameObject.SetActive(false);
		ui.recordingPanel = (RectTransform)NewUIObject("RecordingPanel", go.transform).transform;
		ui.recordingPanel.gameObject.SetActive(false);
		ui.deleteAllCustomAudioButton = NewButton("DeleteAllCustomAudio", go.transform, new Vector2(964, 708), () => GameController.Instance.DeleteAllCustomAudio());
		ui.deleteAllCustomAudioButton.interactable = false;
		go.SetActive(true);
		return ui;
	}

	/// <summary>The hand, circles, mic and recording hint popup (its OK button at the bottom middle)
	/// the hints drive, all hidden.</summary>
	public static HintManager MakeHints(UIMenu ui)
	{
		GameObject go = NewUIObject("Hints", null);
		HintManager hints = go.AddComponent<HintManager>();
		hints.handIcon = Hidden(NewUIObject("Hand", go.transform).AddComponent<Image>());
		hints.circle = Hidden(NewUIObject("Circle", go.transform).AddComponent<Image>());
		hints.timerCircle = Hidden(NewUIObject("TimerCircle", go.transform).AddComponent<Image>());
		// The hand and its circles point at what to tap, so taps go through them.
		hints.handIcon.raycastTarget = hints.circle.raycastTarget = hints.timerCircle.raycastTarget = false;
		hints.micGroup = Hidden(NewUIObject("Mic", go.transform).AddComponent<CanvasGroup>());
		hints.micRect = (RectTransform)hints.micGroup.transform;
		GameObject popup = NewUIObject("RecordingHintPopup", go.transform);
		hints.recordingHintPopup = popup;
		hints.recordingTapAndHoldFeedbackGO = NewUIObject("TapAndHoldFeedback", popup.transform);
		hints.recordingTapAndHoldFeedbackGO.AddComponent<Image>();
		hints.recordingTapAndHoldFeedbackGO.AddComponent<AnimateIn>();
		hints.recordingTapAndHoldRadialImage = NewUIObject("Radial", hints.recordingTapAndHoldFeedbackGO.transform).AddComponent<Image>();
		hints.endMicStateRectTransform = (RectTransform)NewUIObject("EndMicState", popup.transform).transform;
		hints.recordHintPopupButtons = new[] { NewButton("OK", popup.transform, new Vector2(512, 200), () => { hints.StopPopupCoroutine(); popup.SetActive(false); }) };
		hints.recordingTapAndHoldFeedbackGO.SetActive(false);
		popup.SetActive(false);
		go.transform.SetParent(ui.canvasRect, false);
		go.SetActive(true);
		return hints;
	}

	/// <summary>The ground the bear walks on: its top is y 0, from z -10 to the back wall.</summary>
	public static Floor MakeFloor()
	{
		GameObject go = NewObject("Floor", null, Vector3.zero);
		go.tag = "Floor";
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, -0.5f, -2.5f);
		box.size = new Vector3(200, 1, 15);
		Floor floor = go.AddComponent<Floor>();
		go.SetActive(true);
		return floor;
	}

	/// <summary>The bear facing right, with its head and eyes for the gaze, its shadow, its note
	/// and confetti.</summary>
	public static Bear MakeBear(Vector3 position)
	{
		GameObject go = NewObject("Bear", null, position);
		go.transform.eulerAngles = new Vector3(0, 90, 0);
		Animator animator = go.AddComponent<Animator>();
		go.AddComponent<NavMeshAgent>().speed = 1.5f;
		AudioSource rubAudio = go.AddComponent<AudioSource>();
		rubAudio.clip = Clip("bear_rub");
		rubAudio.loop = true;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.9f, 0);
		box.size = new Vector3(1, 1.8f, 1);

		Bear bear = go.AddComponent<Bear>();
		bear.name = "Bear";
		bear.tapClipName = "bear_tap";
		bear.playRubAudio = true;
		bear.animator = animator;
		bear.headGimbal = NewObject("HeadGimbal", go.transform, new Vector3(0, 1.4f, 0)).transform;
		SetNote(bear, go.transform, 2.2f);
		bear.mainShadow = NewObject("Shadow", go.transform, new Vector3(0, 0.01f, 0)).AddComponent<ShadowDynamic>();
		bear.mainShadow.refTransform = go.transform;

		LookingManager looking = go.AddComponent<LookingManager>();
		looking.headTiltGimbal = bear.headGimbal;
		looking.bearsHead = NewObject("Head", bear.headGimbal, new Vector3(0, 0.2f, 0)).transform;
		looking.eyeR = NewObject("EyeR", looking.bearsHead, new Vector3(0.12f, 0.15f, 0.3f)).transform;
		looking.eyeL = NewObject("EyeL", looking.bearsHead, new Vector3(-0.12f, 0.15f, 0.3f)).transform;
		looking.openEyeRRenderer = AddRenderer(NewObject("Open", looking.eyeR, Vector3.zero), "Eye");
		looking.closedEyeRRenderer = AddRenderer(NewObject("Closed", looking.eyeR, Vector3.zero), "EyeClosed");
		looking.openEyeLRenderer = AddRenderer(NewObject("Open", looking.eyeL, Vector3.zero), "Eye");
		looking.closedEyeLRenderer = AddRenderer(NewObject("Closed", looking.eyeL, Vector3.zero), "EyeClosed");
		looking.closedEyeRRenderer.enabled = looking.closedEyeLRenderer.enabled = false;
		go.SetActive(true);
		return bear;
	}

	/// <summary>The marker at the end of the bear's path (it hides itself when it wakes).</summary>
	public static Cursor MakeCursor()
	{
		GameObject go = NewObject("Cursor", null, Vector3.zero);
		AddRenderer(go, "Cursor");
		Cursor cursor = go.AddComponent<Cursor>();
		go.SetActive(true);
		return cursor;
	}

	/// <summary>The rig that follows the target on x, with the main camera (and the touch input)
	/// looking down at the floor in front of it, and the white fade plane before the lens.</summary>
	public static CameraBehaviour MakeCamera(Transform target)
	{
		GameObject go = NewObject("CameraRig", null, new Vector3(target.position.x, 3, -8));
		CameraBehaviour rig = go.AddComponent<CameraBehaviour>();
		rig.targetToFollow = target;
		rig.accelerometerCamTiltRange = new Vector2(0.5f, 0.5f);
		rig.lookAtTarget = NewObject("LookAt", go.transform, new Vector3(0, -2, 8)).transform;
		GameObject cam = NewObject("Main Camera", go.transform, Vector3.zero);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<InputManager>();
		cam.transform.LookAt(rig.lookAtTarget);
		rig.camTransform = cam.transform;
		rig.fadeRenderer = AddRenderer(NewObject("Fade", cam.transform, new Vector3(0, 0, 0.5f)), "Fade");
		rig.fadeRenderer.gameObject.SetActive(false);
		go.SetActive(true);
		return rig;
	}

	/// <summary>The duck facing the camera, with its body and head to colour (their colliders on
	/// while colouring), the bear's approach point, the camera's close-up pose and its hint icon
	/// (on the menu canvas made before it).</summary>
	public static Duck MakeDuck(Vector3 position)
	{
		GameObject go = NewObject("Duck", null, position);
		go.transform.eulerAngles = new Vector3(0, 180, 0);
		Animator animator = go.AddComponent<Animator>();
		BoxCollider main = go.AddComponent<BoxCollider>();
		main.center = new Vector3(0, 0.4f, 0);
		main.size = new Vector3(0.8f, 0.8f, 0.8f);
		Follower follower = go.AddComponent<Follower>();
		// The hint icon is on the menu canvas, hidden, above where the level's duck stands at the party.
		follower.hintIconGO = NewUIObject("HintIcon", UIMenu.Instance.canvasRect);
		((RectTransform)follower.hintIconGO.transform).anchoredPosition = new Vector2(643, 427);
		follower.hintIconGO.SetActive(false);

		Duck duck = go.AddComponent<Duck>();
		duck.name = "Duck";
		duck.tapClipName = "duck_tap";
		duck.loopMusicClipName = "duck_song_full";
		duck.animator = animator;
		duck.followScript = follower;
		duck.mainCollider = main;
		SetNote(duck, go.transform, 1.2f);
		duck.approachTransform = NewObject("Approach", go.transform, Vector3.zero).transform;
		duck.approachTransform.eulerAngles = new Vector3(0, 225, 0);
		duck.camRefTransform = NewObject("CamRef", go.transform, Vector3.zero).transform;
		duck.camRefTransform.position = position + new Vector3(0, 0.8f, -3.5f);
		duck.revealColliders = new Collider[]
		{
			ColourPart(duck, 0, "Body", new Vector3(0, 0.3f, 0), new Vector3(0.8f, 0.5f, 0.6f)),
			ColourPart(duck, 1, "Head", new Vector3(0, 0.75f, 0.2f), new Vector3(0.35f, 0.35f, 0.35f))
		};
		go.SetActive(true);
		return duck;
	}

	static Collider ColourPart(Duck duck, int index, string name, Vector3 localPosition, Vector3 size)
	{
		GameObject go = NewObject(name, duck.transform, localPosition);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.enabled = false;
		TapToRevealColor reveal = go.AddComponent<TapToRevealColor>();
		reveal.targetRenderer = AddRenderer(go, "Duck" + name);
		reveal.onClick.AddListener(() => duck.ClickedToRevealColor(index));
		reveal.colorRevealed.AddListener(() => duck.ColorPartRevealed(index));
		return box;
	}

	/// <summary>The party's trigger (on the "Ignore Raycast" layer, so taps go through to the
	/// floor), its camera pose, stars, and a spot for the bear and for each animal.</summary>
	public static EndArea MakeEndArea(Vector3 position, Bear bear, params Animal[] animals)
	{
		GameObject go = NewObject("EndArea", null, position);
		go.layer = 2;
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0, 2, 0);
		trigger.size = new Vector3(4, 4, 12);
		EndArea endArea = go.AddComponent<EndArea>();
		endArea.allAnimals = animals;
		endArea.camRefTransform = NewObject("CamRef", go.transform, new Vector3(0, 3, -6)).transform;
		endArea.camRefTransform.eulerAngles = new Vector3(15, 0, 0);
		endArea.starParticles = NewObject("Stars", go.transform, new Vector3(0, 4, 2)).AddComponent<ParticleSystem>();
		endArea.starParticles.EnableEmission(false);
		bear.endSeqRefTransform = Spot(go.transform, "BearSpot", new Vector3(0, 0, 1));
		for (int i = 0; i < animals.Length; i++)
			animals[i].endSeqRefTransform = Spot(go.transform, animals[i].name + "Spot", new Vector3(1.5f * (i + 1), 0, 1.5f));
		go.SetActive(true);
		return endArea;
	}

	static Transform Spot(Transform parent, string name, Vector3 localPosition)
	{
		Transform spot = NewObject(name, parent, localPosition).transform;
		spot.eulerAngles = new Vector3(0, 180, 0);
		return spot;
	}

	/// <summary>The animal's note (a prefab it copies when it sings), the note's place above it
	/// and its confetti.</summary>
	static void SetNote(Animal animal, Transform parent, float height)
	{
		GameObject note = new GameObject(animal.name + "Note");
		note.SetActive(false);
		AddRenderer(note, "Note");
		note.AddComponent<ParticleSystem>();
		note.AddComponent<NoteParticle>();
		animal.notePrefab = EngineHost.MakePrefab(note);
		note.SetActive(true);
		animal.noteMaterial = new Material(Shader.Find(animal.name + "Note"));
		animal.noteParentTransform = NewObject("NoteParent", parent, new Vector3(0, height, 0)).transform;
		animal.particleSystem = NewObject("Confetti", parent, new Vector3(0, height, 0)).AddComponent<ParticleSystem>();
	}

	/// <summary>An object under the parent, or an inactive one at the top of the level.</summary>
	static GameObject NewObject(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject NewUIObject(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A button with its image at the canvas position, pressed by a tap on it.</summary>
	static Button NewButton(string name, Transform parent, Vector2 position, UnityAction onClick)
	{
		GameObject go = NewUIObject(name, parent);
		go.AddComponent<Image>();
		((RectTransform)go.transform).anchoredPosition = position;
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	static T Hidden<T>(T component) where T : Component
	{
		component.gameObject.SetActive(false);
		return component;
	}

	static Renderer AddRenderer(GameObject go, string materialName)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterial = new Material(Shader.Find(materialName));
		return renderer;
	}

	static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 22050, 1, 22050, false);
	}
}
