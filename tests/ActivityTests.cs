/*
 * Tests each animal's activity end to end by building a level scene and the animal in code, then
 * driving taps, touches and simulated time through the engine host and checking state,
 * sound-effect logs, shader values and camera poses. Every test calls Scene first, because it sets
 * the shared bear and music that the helpers read, and Make appends each animal's loop to that
 * music. Until steps frames until a condition holds, and Joined ends most tests. It checks that
 * the animal's loop plays in the music, that the animal follows the bear, and that nothing logged
 * an error.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The animals' activities, from the tap on the animal to the animal in the line with its music.</summary>
public class ActivityTests : EngineTest
{
	/// <summary>
	/// Shared by the helpers and set afresh by each Scene call; helpers that read bear or music
	/// before Scene would see the previous test's objects or null.
	/// </summary>
	internal static Bear bear;
	internal static MusicManager music;

	/// <summary>The music, hints, bear, cursor and camera (with the touch input) of the level.</summary>
	internal static void Scene()
	{
		// The music object must exist before any Make, since Make appends the animal's loop clip
		// to music.clips.
		music = Level.MakeMusic();
		Level.MakeHints(Level.MakeUI());
		bear = Level.MakeBear(new Vector3(-2, 0, 0));
		Level.MakeCursor();
		Level.MakeCamera(bear.transform);
	}

	internal static GameObject Obj(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// The material's shader is looked up by the object's name, so each renderer gets a material
	/// named after its object.
	/// </summary>
	internal static Renderer Rend(GameObject go)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterial = new Material(Shader.Find(go.name));
		return renderer;
	}

	/// <summary>
	/// A one-second mono clip: 22050 samples at 22050 Hz.
	/// </summary>
	internal static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 22050, false); }

	/// <summary>
	/// Counts simulated time, adding one EngineHost.FrameStep per stepped frame, and fails once
	/// that total reaches the limit. The condition is checked before the first step, so a condition
	/// that already holds costs no frame.
	/// </summary>
	internal static void Until(Func<bool> done, float seconds = 30)
	{
		for (float t = 0; !done(); t += EngineHost.FrameStep)
		{
			Assert.True(t < seconds, "timed out");
			EngineHost.Step();
		}
	}

	internal static void TapOn(Collider collider)
	{
		// The tap lands on the screen point under the centre of the collider's world bounds, as
		// the main camera sees it.
		Vector3 p = Camera.main.WorldToScreenPoint(collider.bounds.center);
		Tap(p.x, p.y);
	}

	/// <summary>The clips played as sound effects, in order.</summary>
	internal static string[] Shots()
	{
		// Each sound-effect log line starts with the 12-character prefix "PlayOneShot " (11
		// letters and a space), which Substring(12) strips, leaving the clip name.
		return EngineHost.Logs.Where(l => l.StartsWith("PlayOneShot ")).Select(l => l.Substring(12)).ToArray();
	}

	internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		// Compares by distance, so the default tolerance of 0.01 bounds the whole offset, not each
		// axis.
		Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
	}

	/// <summary>An animal (inactive until wired) with its collider, animator, follower, note, confetti
	/// and a music loop of its own.</summary>
	static T Make<T>(string name, Vector3 position, float yaw, Action<T> wire) where T : Animal
	{
		// The object stays inactive while it is wired. Unity runs Awake and OnEnable of the added
		// components only on activation, so they already see the fields that wire sets.
		GameObject go = Obj(name, null, position);
		go.SetActive(false);
		go.transform.eulerAngles = Vector3.up * yaw;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = Vector3.up * 0.3f;
		box.size = Vector3.one * 0.6f;
		T animal = go.AddComponent<T>();
		animal.animator = go.AddComponent<Animator>();
		animal.followScript = go.AddComponent<Follower>();
		animal.loopMusicClipName = name + "_song";
		// The clip is named after loopMusicClipName, which is how Joined later finds the animal's
		// loop among the music's AudioSources.
		music.clips = music.clips.Append(Clip(animal.loopMusicClipName)).ToArray();
		animal.notePrefab = EngineHost.MakePrefab(new GameObject("Note", typeof(NoteParticle)));
		animal.noteParentTransform = go.transform;
		animal.particleSystem = go.AddComponent<ParticleSystem>();
		wire(animal);
		go.SetActive(true);
		return animal;
	}

	static Transform Child(Component parent, string name, Vector3 offset)
	{
		// The offset is added to the parent's world position, so it is not rotated by the parent's
		// yaw.
		return Obj(name, parent.transform, parent.transform.position + offset).transform;
	}

	/// <summary>A camera pose looking along z at the point 3 units ahead.</summary>
	static Transform Pose(Vector3 at) { return Obj("Pose", null, at + new Vector3(0, 0.5f, -3)).transform; }

	/// <summary>Colour parts (colliders off until the activity) at the offsets from the animal.</summary>
	static Collider[] Parts(Animal animal, Action<int> tapped, Action<int> revealed, params Vector3[] offsets)
	{
		Collider[] parts = new Collider[offsets.Length];
		for (int i = 0; i < offsets.Length; i++)
		{
			// The loop variable is copied so that each listener captures its own part index rather
			// than the value i has after the loop.
			int index = i;
			GameObject go = Child(animal, "Part" + i, offsets[i]).gameObject;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = Vector3.one * 0.3f;
			box.enabled = false;
			TapToRevealColor reveal = go.AddComponent<TapToRevealColor>();
			reveal.targetRenderer = Rend(go);
			reveal.onClick.AddListener(() => tapped(index));
			reveal.colorRevealed.AddListener(() => revealed(index));
			parts[i] = box;
		}
		return parts;
	}

	static bool Revealed(Collider part)
	{
		// A part counts as revealed only when every pixel of the texture in its material's
		// "_FilTex" slot is white.
		Texture2D mask = (Texture2D)part.GetComponent<TapToRevealColor>().targetRenderer.sharedMaterial.GetTexture("_FilTex");
		return mask.GetPixels().All(c => c == Color.white);
	}

	internal static float Angle(Swing swing)
	{
		// Local Euler z is reported in 0..360, so it is mapped to -180..180 to compare swings both
		// ways; for example, 350 becomes -10.
		float z = swing.transform.localEulerAngles.z;
		return z > 180 ? z - 360 : z;
	}

	static float Dissolve(Renderer renderer) { return renderer.sharedMaterial.GetFloat("_DisolveT"); }

	/// <summary>Waits for the animal's loop to join the music, then checks it follows the bear.</summary>
	static void Joined(Animal animal, string loop = null)
	{
		// The loop name defaults to the animal's own; the cat test passes a different one because
		// its walking cat plays another clip.
		Until(() => music.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == (loop ?? animal.loopMusicClipName) && s.loop && s.isPlaying));
		Assert.Equal(Animal.State.Following, animal.state);
		Assert.Contains(animal.followScript, Follower.allFollowers);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>A tap on an animal in the line sings and does not start its activity again.</summary>
	static void FollowerTapSings(Animal animal, Collider collider)
	{
		TapOn(collider);
		Assert.True(animal.animator.GetBool("OneShot"));
		Assert.NotNull(animal.noteParentTransform.GetComponentInChildren<NoteParticle>());
		Assert.Equal(Animal.State.Following, animal.state);
		Assert.True(bear.interactable);
	}

	/// <summary>Taps the animal and waits until the bear has come and the camera has swooped in.</summary>
	static void Approach(Collider collider, Transform camRef)
	{
		TapOn(collider);
		// Waits for the "StartColoringActivity" log, then requires the camera to sit on the
		// animal's camera pose within 0.01 and the bear to ignore input.
		Until(() => EngineHost.Logs.Contains("StartColoringActivity"));
		Near(camRef.position, Camera.main.transform.position);
		Assert.False(bear.interactable);
	}

	static Bird MakeBird(Swing swing)
	{
		return Make<Bird>("Bird", new Vector3(1.5f, 1.5f, 0), 270, b =>
		{
			b.mainCollider = b.GetComponent<Collider>();
			b.camRefTransform = Pose(b.transform.position);
			b.treeCollider = Obj("Tree", null, new Vector3(1.5f, 1.5f, 1)).AddComponent<BoxCollider>();
			b.swing = swing;
			b.endSeqRefTransform = Obj("Seat", swing.transform, swing.transform.position + Vector3.down * 1.5f).transform;
			b.revealColliders = Parts(b, b.TappedOnColorRevealPart, b.ColorPartRevealed, new Vector3(0, 0.1f, 0), new Vector3(0, 0.5f, 0));
		});
	}

	[Fact]
	public void BirdIsColouredThenFliesInTheLineAndSwingsAtTheParty()
	{
		Scene();
		// The swing hangs 2 units above the bird, and the bird's seat is placed 1.5 below the
		// swing.
		Swing swing = Obj("Swing", null, new Vector3(1.5f, 3.5f, 0)).AddComponent<Swing>();
		Bird bird = MakeBird(swing);
		GameObject hand = HintManager.Instance.handIcon.gameObject;
		// The waits add up to 0.1, 4.1, 7.1 and 10.6 seconds. The hint hand must be shown at the
		// first three checks and hidden at the last.
		foreach (float wait in new[] { 0.1f, 4, 3, 3.5f })
		{
			EngineHost.Run(wait);
			Assert.Equal(wait < 3.5f, hand.activeSelf);
		}

		Approach(bird.mainCollider, bird.camRefTransform);
		// The bird faces yaw 270, so its forward is (-1, 0, 0). The bear must stand 2 units ahead
		// of it, flattened to the ground: (1.5 - 2, 0, 0) = (-0.5, 0, 0), within 0.05.
		Near(Vector3.Scale(bird.transform.position + bird.transform.forward * 2, new Vector3(1, 0, 1)), bear.transform.position, 0.05f);
		Assert.False(bird.treeCollider.enabled);
		Assert.True(HintManager.Instance.AnimalTapFiguredOut);
		foreach (Collider part in bird.revealColliders)
			TapOn(part);
		Assert.Equal(new[] { "bb_bird_colour_01", "bb_bird_colour_02" }, Shots());
		Until(() => CameraBehaviour.Instance.fadeRenderer.material.color == Color.white);
		Joined(bird);
		Assert.All(bird.revealColliders, c => Assert.True(Revealed(c)));
		EngineHost.Run(2);
		// Two seconds after joining, the bird flies at the follower's target x, at its
		// flightHeight, on z = 0.
		Near(new Vector3(bird.followScript.targetXPosition, bird.flightHeight, 0), bird.transform.position);
		Assert.False(hand.activeSelf);
		FollowerTapSings(bird, bird.mainCollider);

		// Once on its seat, the bird is dragged 200 pixels to the right; this must swing the swing
		// between 5 and 90 degrees. After the swing settles for 3 seconds, a tap must push it a
		// further 1 to 20 degrees within 5 frames.
		bird.EndAreaSequnce();
		Assert.Same(bird.endSeqRefTransform, bird.transform.parent);
		EngineHost.Run(3);
		Vector3 p = Camera.main.WorldToScreenPoint(bird.mainCollider.bounds.center);
		Drag(p, p + new Vector3(200, 0), 20);
		Assert.InRange(Angle(swing), 5, 90);
		EngineHost.Run(3);
		float rest = Angle(swing);
		TapOn(bird.mainCollider);
		Frames(5);
		Assert.InRange(Angle(swing) - rest, 1, 20);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void DuckIsColouredThenWalksInTheLine()
	{
		Scene();
		Duck duck = Level.MakeDuck(new Vector3(2, 0, 2));
		Frames(1);
		Approach(duck.mainCollider, duck.camRefTransform);
		Assert.False(duck.mainCollider.enabled);
		foreach (Collider part in duck.revealColliders)
			TapOn(part);
		Assert.Equal(new[] { "bb_duck_colour_01", "bb_duck_colour_02" }, Shots());
		Joined(duck);
		Assert.All(duck.revealColliders, c => Assert.True(Revealed(c) && !c.enabled));
		Assert.True(duck.mainCollider.enabled && bear.interactable);

		// The bear walks 6 units right; after 6 seconds the duck must have moved more than 2 units
		// and be within 0.3 of its follower target x.
		float x = duck.transform.position.x;
		bear.WalkToPoint(bear.transform.position + Vector3.right * 6);
		EngineHost.Run(6);
		Assert.True(duck.transform.position.x > x + 2);
		Assert.InRange(duck.transform.position.x - duck.followScript.targetXPosition, -0.3f, 0.3f);
	}

	static Horse MakeHorse(string name, Vector3 position)
	{
		return Make<Horse>(name, position, 180, h =>
		{
			h.mainCollider = h.GetComponent<Collider>();
			h.headTransform = Child(h, "Head", new Vector3(0, 1.2f, -0.4f));
			// The head is turned to yaw 225, away from the body's 180.
			h.headTransform.eulerAngles = Vector3.up * 225;
			h.camRefTransform = Pose(position);
			h.revealColliders = Parts(h, h.TappedOnColorRevealPart, h.ColorPartRevealed,
				new Vector3(-0.3f, 0.5f, -0.3f), new Vector3(0.3f, 0.5f, -0.3f), new Vector3(0, 1.1f, -0.4f));
		});
	}

	[Fact]
	public void HorseIsColouredWithThreeVoiceLinesOrAllAtOnce()
	{
		Scene();
		Horse horse = MakeHorse("Horse", new Vector3(3, 0, 2));
		Horse pony = MakeHorse("Pony", new Vector3(30, 0, 2));
		// The pony stands far off at x = 30, out of the activity. FullColor alone must reveal all
		// its parts.
		Assert.DoesNotContain(pony.revealColliders, Revealed);
		pony.FullColor();
		Assert.All(pony.revealColliders, c => Assert.True(Revealed(c)));

		Frames(1);
		Approach(horse.mainCollider, horse.camRefTransform);
		Assert.True(horse.animator.GetBool("ToIdle"));
		Collider[] parts = horse.revealColliders;
		// Four taps give only three sounds: the second tap on the first part adds no shot.
		foreach (Collider part in new[] { parts[0], parts[0], parts[1] })
			TapOn(part);
		// The last part is tapped at the very top of its face, on the mask's edge.
		Vector3 top = Camera.main.WorldToScreenPoint(parts[2].bounds.center + new Vector3(0, 0.1499f, -0.15f));
		Tap(top.x, top.y);
		Assert.Equal(new[] { "bb_horse_colour_01", "bb_horse_colour_02", "bb_horse_colour_03" }, Shots());
		Joined(horse);
		Assert.All(parts, c => Assert.True(Revealed(c) && !c.enabled));
	}

	[Fact]
	public void DogIsRubbedCleanThenWalksInTheLine()
	{
		Scene();
		Dog dog = Make<Dog>("Dog", new Vector3(3, 0, 2), 180, d =>
		{
			BoxCollider box = d.GetComponent<BoxCollider>();
			box.center = Vector3.up * 0.5f;
			box.size = new Vector3(1.2f, 1, 0.6f);
			d.headTransform = d.transform;
			d.approachingTransform = Child(d, "Approach", Vector3.left * 1.5f);
			d.camRefTransform = Pose(d.transform.position);
			d.renderer = Rend(d.gameObject);
			d.sudsTransform = Child(d, "Suds", Vector3.zero);
			d.sudsTransform.gameObject.AddComponent<ParticleSystem>();
			d.mudTransform = Child(d, "Mud", Vector3.zero);
			d.earsTransform = Child(d, "Ears", Vector3.up);
			d.aSource = d.gameObject.AddComponent<AudioSource>();
			d.aSource.clip = Clip("scratch");
		});
		ParticleSystem suds = dog.sudsTransform.GetComponent<ParticleSystem>();
		Frames(1);
		Approach(dog.GetComponent<Collider>(), dog.camRefTransform);

		Vector2 finger = Camera.main.WorldToScreenPoint(dog.GetComponent<Collider>().bounds.center);
		EngineHost.TouchDown(0, finger);
		Frames(1);
		// A first move of 300 pixels up must bring the dissolve value to 0.1.
		EngineHost.TouchMove(0, finger + Vector2.up * 300);
		Frames(1);
		Assert.Equal(0.1f, Dissolve(dog.renderer), 3);
		for (int i = 1; i <= 20; i++)
		{
			// The finger alternates sides of its start: odd i gives +80 pixels and even i gives
			// -80.
			EngineHost.TouchMove(0, finger + Vector2.right * (i % 2 * 160 - 80));
			Frames(1);
			// At i = 9 the finger is at +80, and the suds must be within one pixel of it on screen
			// while the scratch sound plays.
			if (i == 9)
			{
				Assert.InRange(Dissolve(dog.renderer), 0.3f, 0.8f);
				Assert.True(suds.emission.enabled && dog.aSource.isPlaying);
				Vector3 s = Camera.main.WorldToScreenPoint(dog.sudsTransform.position);
				Assert.InRange(s.x - (finger.x + 80), -1, 1);
			}
		}
		EngineHost.TouchUp(0);
		Frames(1);
		Assert.False(suds.emission.enabled);
		Joined(dog);
		// After release the dog must be fully clean (dissolve 1) and its sound stopped.
		Assert.Equal(1, Dissolve(dog.renderer));
		Assert.False(dog.aSource.isPlaying);
	}

	[Fact]
	public void FishJumpsPondToPondIntoItsBowlThenTheBowlFollows()
	{
		Scene();
		Splash splash = Obj("Splash", null, Vector3.zero).AddComponent<Splash>();
		splash.splashRenderer = Rend(splash.gameObject);
		splash.splashParticles = Child(splash, "Drops", Vector3.zero).gameObject.AddComponent<ParticleSystem>();
		splash.splashSound = Clip("splash");
		splash.gameObject.AddComponent<AudioSource>();
		splash.gameObject.AddComponent<Animation>();
		Texture2D[] art = new Texture2D[4];
		Fish fish = Make<Fish>("Fish", new Vector3(4, 0, 3), 270, f =>
		{
			f.camRefTransform = Pose(f.transform.position);
			f.pondTransforms = new[] { 6, 8, 10 }.Select(x => Obj("Pond", null, new Vector3(x, 0, 3)).transform).ToArray();
			f.pondCamRefTransforms = f.pondTransforms.Select(p => Pose(p.position)).ToArray();
			f.bowlTransform = Obj("Bowl", null, new Vector3(2, 0, 1)).transform;
			f.bowlAnimator = f.bowlTransform.gameObject.AddComponent<Animator>();
			f.waterInBowlTransform = Child(f.bowlTransform, "Water", Vector3.up * 0.3f);
			f.splashInstance = splash;
			f.fishRenderer = Rend(f.gameObject);
			for (int i = 0; i < 4; i++)
				art[i] = new Texture2D(1, 1);
			f.bwTexture = art[0];
			f.blueTexture = art[1];
			f.greenTexture = art[2];
			f.orangeTexture = art[3];
			f.waterColliders = new Collider[0];
			f.paintProgressAudioClips = new[] { Clip("p1"), Clip("p2"), Clip("p3"), Clip("p4") };
		});
		Collider body = fish.GetComponent<Collider>();
		Frames(1);
		Approach(body, fish.camRefTransform);
		TapOn(body);
		// The first tap after the approach must change neither the texture nor the sound effects.
		EngineHost.Run(2);
		Assert.Same(art[0], fish.fishRenderer.material.mainTexture);
		Assert.Empty(Shots());

		fish.animator.Play("Peek");
		// Each tap and 2.1 seconds puts the fish in the next pond, 0.1 below the surface, with the
		// next coloured texture and the camera on that pond's pose.
		for (int i = 0; i < 3; i++)
		{
			TapOn(body);
			EngineHost.Run(2.1f);
			Assert.Same(fish.pondTransforms[i], fish.transform.parent);
			Assert.Equal(-0.1f, fish.pondTransforms[i].position.y, 3);
			Assert.Same(art[i + 1], fish.fishRenderer.material.mainTexture);
			Near(fish.pondCamRefTransforms[i].position, Camera.main.transform.position);
		}
		// Splash must move the splash under the last pond with 20 particles. After one second it
		// must sit at (0, 0, -30).
		fish.Splash();
		Frames(1);
		Assert.Same(fish.pondTransforms[2], splash.transform.parent);
		Assert.Equal(20, splash.splashParticles.particleCount);
		EngineHost.Run(1);
		Near(Vector3.back * 30, splash.transform.position);

		TapOn(body);
		EngineHost.Run(1.5f);
		Assert.Same(fish.waterInBowlTransform, fish.transform.parent);
		fish.Splash();
		Assert.True(fish.bowlAnimator.GetBool("SurfDisturb"));
		// Each paint clip plays once, and each Splash call adds a "splash" shot after it.
		Assert.Equal(new[] { "p1", "p2", "p3", "splash", "p4", "splash" }, Shots());
		Joined(fish);
		Assert.Null(fish.bowlTransform.parent);
		bear.WalkToPoint(bear.transform.position + Vector3.right * 5);
		EngineHost.Run(5);
		Assert.True(fish.followScript.targetXPosition > 3);
		// After joining, the bowl is unparented and its x must match the fish's follower target to
		// one decimal.
		Assert.Equal(fish.followScript.targetXPosition, fish.bowlTransform.position.x, 1);
	}

	[Fact]
	public void FrogJumpsLilyToLilyRevealedThenHopsAlongTheLine()
	{
		Scene();
		Frog frog = Make<Frog>("Frog", new Vector3(6, 0, 3), 270, f =>
		{
			f.camRefTransform = Pose(f.transform.position);
			f.waterlilyTransforms = new[] { 7, 8, 9 }.Select(x => Obj("Lily", null, new Vector3(x, 0, 3)).transform).ToArray();
			f.pondCamRefTransforms = new[] { 6, 7, 8, 9 }.Select(x => Pose(new Vector3(x, 0, 3))).ToArray();
			f.finalShoreTransform = Obj("Shore", null, new Vector3(10, 0, 4)).transform;
			f.shadowGO = Child(f, "Shadow", Vector3.zero).gameObject;
			f.frogRenderer = Rend(f.gameObject);
			f.pondColliders = new Collider[0];
			f.paintProgressAudioClips = new[] { Clip("p1"), Clip("p2"), Clip("p3") };
			f.frogSplashAudioClip = Clip("plop");
		});
		Collider body = frog.GetComponent<Collider>();
		Frames(1);
		Approach(body, frog.camRefTransform);
		// The dissolve value expected after each of the five taps; the first tap only turns the
		// frog to yaw 90.
		float[] reveal = { 0, 0.3f, 0.4f, 0.9f, 1 };
		for (int i = 0; i < 5; i++)
		{
			TapOn(body);
			EngineHost.Run(2.1f);
			Assert.Equal(reveal[i], Dissolve(frog.frogRenderer), 3);
			// Taps 2 to 4 land on lilies 1 to 3; the fifth lands the frog on the shore, which has
			// no camera pose checked.
			if (i < 4)
				Near(frog.pondCamRefTransforms[i].position, Camera.main.transform.position);
			if (i == 0)
				Assert.Equal(90, frog.transform.eulerAngles.y, 1);
			else if (i < 4)
				Assert.Same(frog.waterlilyTransforms[i - 1], frog.transform.parent);
		}
		Near(frog.finalShoreTransform.position, frog.transform.position);
		// Seven shots for five taps: each of the first three taps plays a paint clip and a splash,
		// and the shore adds the last paint clip again.
		Assert.Equal(new[] { "p1", "plop", "p2", "plop", "p3", "plop", "p3" }, Shots());
		Joined(frog);
		FollowerTapSings(frog, body);
		bear.WalkToPoint(bear.transform.position + Vector3.right * 6);
		EngineHost.Run(7);
		Assert.True(frog.transform.position.x > 9);
		Assert.InRange(frog.transform.position.x - frog.followScript.targetXPosition, -0.16f, 0.16f);
	}

	[Fact]
	public void CatJumpsInTheBasketThatIsDraggedDownThenTheCatWalksInTheLine()
	{
		Scene();
		WalkingCat cat = Make<WalkingCat>("Cat", new Vector3(8, 0, 2), 180, c =>
		{
			c.earsTransform = Child(c, "Ears", Vector3.up);
			c.loopMusicClipName = "cat_song_full";
		});
		GameObject basket = Obj("Basket", null, new Vector3(5, 3, 2));
		// The basket is wired while inactive, like Make does. Its obstacle stays off until the cat
		// has left the basket.
		basket.SetActive(false);
		Collider box = basket.AddComponent<BoxCollider>();
		CatOnTree tree = basket.AddComponent<CatOnTree>();
		// A plain Animal component sits beside CatOnTree on the basket.
		basket.AddComponent<Animal>();
		NavMeshObstacle obstacle = basket.AddComponent<NavMeshObstacle>();
		obstacle.enabled = false;
		tree.animator = basket.AddComponent<Animator>();
		tree.headTransform = basket.transform;
		tree.approachingTransform = Obj("Approach", null, new Vector3(3.5f, 0, 1)).transform;
		tree.camRefTransform = Pose(new Vector3(5, 1.5f, 2));
		tree.basketMinYPos = 1;
		tree.basketMaxYPos = 3;
		tree.walkingCatScript = cat;
		tree.catInBasket = Child(basket.transform, "CatInBasket", Vector3.zero).gameObject;
		tree.catRenderer = Rend(tree.catInBasket);
		tree.particleBurst = Obj("Burst", null, Vector3.zero).AddComponent<ParticleBurst>();
		tree.paintProgressAudioClips = new[] { Clip("c1"), Clip("c2"), Clip("c3") };
		basket.SetActive(true);
		Frames(1);
		Approach(box, tree.camRefTransform);
		TapOn(box);
		Assert.True(tree.animator.GetBool("JumpToBasket"));
		EngineHost.Run(1.7f);
		TapOn(box);
		EngineHost.Run(0.5f);
		// After the second tap the basket must drop 0.452 from its maximum height of 3, to 2.548.
		// The dissolve value follows sqrt(1 - (y - 1) / 2) = sqrt(1 - 0.774) = sqrt(0.226), about
		// 0.475.
		Assert.Equal(3 - 0.452f, basket.transform.position.y, 3);
		Assert.Equal(Mathf.Sqrt(0.226f), Dissolve(tree.catRenderer), 3);

		Vector2 finger = Camera.main.WorldToScreenPoint(box.bounds.center);
		EngineHost.TouchDown(0, finger);
		Frames(1);
		// Dragging down 130 pixels must leave the basket strictly between its limits of 1 and 3,
		// with the dissolve value still on the same curve.
		EngineHost.TouchMove(0, finger + Vector2.down * 130);
		Frames(1);
		float y = basket.transform.position.y;
		Assert.InRange(y, 1.2f, 2.8f);
		Assert.Equal(Mathf.Sqrt(1 - (y - 1) / 2), Dissolve(tree.catRenderer), 3);
		// A 500-pixel drag overshoots, and releasing must leave the basket at its minimum of 1,
		// giving dissolve sqrt(1 - 0) = 1.
		EngineHost.TouchMove(0, finger + Vector2.down * 500);
		Frames(1);
		EngineHost.TouchUp(0);
		Frames(1);
		Assert.Equal(1, basket.transform.position.y, 3);
		Assert.Equal(1, Dissolve(tree.catRenderer), 3);
		Assert.Equal("c3", Shots().Last());
		// The walking cat plays "cat_song_full", which was set as its loop name when it was built,
		// so Joined is given that name.
		Joined(cat, "cat_song_full");
		// Once the cat has joined, the cat in the basket must be hidden, the basket collider off
		// and the obstacle on.
		Assert.False(tree.catInBasket.activeSelf || box.enabled);
		Assert.True(obstacle.enabled);
	}
}
