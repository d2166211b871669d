/*
 * Covers scenery components in a scene from ActivityTests. A tapped bush shakes and, once its
 * chance has risen, releases an insect. Floating, swinging, butterfly and mane pieces move on
 * their own, ripples pool and animate, and a caterpillar and hangings answer taps. Random is
 * seeded where outcomes depend on it, and the scene helpers come from the static import.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ActivityTests;

/// <summary>The scenery around the bear: bushes with insects, things that move by themselves, and things to tap.</summary>
public class SceneryTests : EngineTest
{
	/// <summary>
	/// Builds an insect prefab with a bobbing body and one buzz clip. The bear's looking manager
	/// follows the body while the insect is out.
	/// </summary>
	static GameObject Insect(string name)
	{
		GameObject go = new GameObject(name);
		FlyingInsect insect = go.AddComponent<FlyingInsect>();
		insect.bobingTransform = Obj("Body", go.transform, Vector3.zero).transform;
		insect.audioClips = new[] { Clip("buzz") };
		return EngineHost.MakePrefab(go);
	}

	static int Count(string clip) { return Shots().Count(s => s == clip); }

	[Fact]
	public void BushShakesAndOnceTheChanceHasRisenSendsOutAnInsectOfAnotherKindEachTime()
	{
		Scene();
		// Seed 3 makes the number of taps before an insect repeatable.
		Random.InitState(3);
		GameObject bush = Obj("Bush", null, new Vector3(2, 0, 2));
		BoxCollider box = bush.AddComponent<BoxCollider>();
		box.center = Vector3.up * 0.5f;
		Surprise surprise = bush.AddComponent<Surprise>();
		surprise.flyingInsectPrefabs = new[] { Insect("Bee"), Insect("Fly") };
		// The chance is 0 through the first frame and set to 1 after it. Even so, the loop expects
		// more than one tap, capped at 11.
		surprise.insectSpawnChance = 0;
		int disturbed = 0;
		surprise.onDisturb.AddListener(() => disturbed++);
		Frames(1);
		surprise.insectSpawnChance = 1;
		int taps = 0;
		FlyingInsect insect;
		while ((insect = Object.FindObjectOfType<FlyingInsect>()) == null)
		{
			Assert.True(++taps < 12);
			TapOn(box);
			// Each tap shakes the bush and plays the grass sound, and 3.5 s lets the shake finish.
			EngineHost.Run(3.5f);
		}
		Assert.True(taps > 1);
		Assert.Equal(taps, disturbed);
		Assert.Equal(taps, Count("grass_bit_01"));
		Assert.True(bush.transform.localRotation == Quaternion.identity);
		// While the insect is out, the bush's collider is off and the bush rests at identity
		// rotation.
		Assert.False(box.enabled);
		Assert.Equal(2, insect.transform.position.y, 2);
		Assert.Same(insect.bobingTransform, LookingManager.Instance.mainObjectOfInterest);

		// A rock collider at the bush's spot keeps the insect out for 30 s. Once the rock is
		// disabled the insect goes back, the bush's collider turns on and the looking manager lets
		// go.
		BoxCollider rock = Obj("Rock", null, bush.transform.position).AddComponent<BoxCollider>();
		EngineHost.Run(30);
		Assert.True(insect != null);
		rock.enabled = false;
		string kind = insect.name;
		Until(() => insect == null);
		Assert.True(box.enabled);
		Assert.Null(LookingManager.Instance.mainObjectOfInterest);
		Frames(5);
		// The return shakes the bush once more, adding one grass sound.
		Assert.False(bush.transform.localRotation == Quaternion.identity);
		Assert.Equal(taps + 1, Count("grass_bit_01"));

		EngineHost.Run(1);
		TapOn(box);
		Frames(2);
		// With two kinds, the next insect differs from the last one.
		Assert.NotEqual(kind, Object.FindObjectOfType<FlyingInsect>().name);

		// Bushes of a single kind send it out each time.
		foreach (float x in new[] { -1.5f, -3f })
		{
			GameObject stump = Obj("Stump", null, new Vector3(x, 0, 3));
			BoxCollider stumpBox = stump.AddComponent<BoxCollider>();
			stumpBox.center = Vector3.up * 0.5f;
			Surprise single = stump.AddComponent<Surprise>();
			single.flyingInsectPrefabs = new[] { Insect("Moth") };
			single.insectSpawnChance = 1;
			Frames(1);
			TapOn(stumpBox);
			EngineHost.Run(3.5f);
			// Each single-kind bush sends out its one insect, so its collider turns off.
			Assert.False(stumpBox.enabled);
		}
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SceneryFloatsSwingsBackFliesInItsBoundsAndStaysUpright()
	{
		Scene();
		// Seed 1 fixes the butterflies' paths.
		Random.InitState(1);
		Bob leaf = Obj("Leaf", null, Vector3.up).AddComponent<Bob>();
		Swing swing = Obj("Swing", null, Vector3.zero).AddComponent<Swing>();
		// Tilted to -30 degrees, the swing comes back to within 3 degrees of rest by the end.
		swing.SetAngle(-30);
		ButterflyFly butterfly = Obj("Butterfly", null, new Vector3(0, 1.6f, 0)).AddComponent<ButterflyFly>();
		butterfly.flightBounds = new Bounds(new Vector3(0, 1.6f, 0), new Vector3(2, 1, 1));
		butterfly.bearLookingManager = LookingManager.Instance;
		ButterflyFly stray = Obj("Stray", null, new Vector3(1.5f, 1.6f, 0)).AddComponent<ButterflyFly>();
		stray.flightBounds = butterfly.flightBounds;
		stray.bearLookingManager = LookingManager.Instance;
		// A proximity of 0 keeps the stray from catching the bear's interest. It starts at x 1.5,
		// outside the ±1 bounds, and must be back inside by the end.
		stray.bearInterestProximity = 0;
		Transform horse = Obj("Horse", null, Vector3.zero).transform;
		horse.eulerAngles = new Vector3(10, 120, 0);
		HorseMane mane = Obj("Mane", horse, Vector3.up).AddComponent<HorseMane>();
		mane.maneSegs = new[] { Obj("Seg", mane.transform, Vector3.up).transform };
		mane.maneSegs[0].localEulerAngles = new Vector3(30, 40, 50);

		bool caught = false;
		for (int i = 0; i < 300; i++)
		{
			Frames(1);
			Vector3 p = butterfly.transform.position;
			// The bounds span x -1 to 1, y 1.1 to 2.1 and z -0.5 to 0.5. The x and y checks allow
			// 0.1 of slack.
			Assert.InRange(p.x, -1.1f, 1.1f);
			Assert.InRange(p.y, 1.1f, 2.1f);
			Assert.InRange(p.z, -0.5f, 0.5f);
			caught |= LookingManager.Instance.mainObjectOfInterest == butterfly.transform;
		}
		Assert.True(caught);
		Assert.InRange(stray.transform.position.x, -1.1f, 1.1f);
		// Moving the bear 20 units away drops the butterfly as the object of interest.
		bear.transform.position += Vector3.left * 20;
		Frames(1);
		Assert.Null(LookingManager.Instance.mainObjectOfInterest);

		float y = leaf.transform.position.y;
		// The leaf floats below its start, within its height, and after 30 frames it is back at
		// the same height.
		Assert.InRange(y, -leaf.height, 0);
		Frames(30);
		Assert.Equal(y, leaf.transform.position.y, 3);
		Assert.InRange(Angle(swing), -3, 0);
		// The mane segment ends with only the horse's yaw, dropping the horse's tilt and its own
		// local rotation.
		Near(new Vector3(0, 120, 0), mane.maneSegs[0].eulerAngles);
	}

	[Fact]
	public void RipplesComeEveryPeriodAndOnCallAsCircleOrTrail()
	{
		GameObject rings = new GameObject("Rings");
		// The prefab has one Add and one Mul renderer. The pond keeps a pool of two copies of it.
		Rend(Obj("Add", rings.transform, Vector3.zero));
		Rend(Obj("Mul", rings.transform, Vector3.zero));
		Ripple pond = Obj("Pond", null, new Vector3(1, 2, 3)).AddComponent<Ripple>();
		pond.ripplePrefab = EngineHost.MakePrefab(rings);
		Ripple manual = Obj("Manual", null, Vector3.zero).AddComponent<Ripple>();
		manual.ripplePrefab = pond.ripplePrefab;
		manual.ripplesPeriod = 0;
		Ripple wake = Obj("Wake", null, Vector3.zero).AddComponent<Ripple>();
		Renderer add = Rend(Obj("A", wake.transform, Vector3.zero));
		wake.addRippleTransform = add.transform;
		wake.multiplyRippleTransform = Rend(Obj("M", wake.transform, Vector3.zero)).transform;
		Frames(1);
		Renderer[] pool = ((Renderer[])Object.FindObjectsOfType(typeof(Renderer))).Where(r => r.name == "Add").ToArray();
		Assert.Equal(2, pool.Length);
		// Pool copies sit 0.08 below the water, with only the first enabled and the wake's own
		// ring off. By 1.6 s the second ring has started, and by 1.9 s the first has ended.
		Assert.Equal(-0.08f, pool[0].transform.position.y, 3);
		Assert.True(pool[0].enabled && !pool[1].enabled && !add.enabled);
		EngineHost.Run(1.6f);
		Assert.True(pool[0].enabled && pool[1].enabled);
		EngineHost.Run(0.3f);
		Assert.True(!pool[0].enabled && pool[1].enabled);

		// A circle ripple moves the wake to the point at water height -0.08. Half a second in, the
		// ring is at half alpha and at scale 1.3 to 1.4.
		wake.StartCoroutine(wake.animateCircleRipple(new Vector3(4, 1, 5)));
		Near(new Vector3(4, -0.08f, 5), wake.transform.position);
		EngineHost.Run(0.5f);
		Assert.True(add.enabled);
		Assert.Equal(0.5f, add.material.GetColor("_TintColor").a, 3);
		Assert.InRange(add.transform.localScale.x, 1.3f, 1.4f);
		// A trail ripple keeps alpha between 0.2 and 0.25 across two checks and ends with the ring
		// off.
		wake.StartCoroutine(wake.animateTrailRipple(Vector3.zero));
		for (int i = 0; i < 2; i++)
		{
			EngineHost.Run(0.6f);
			Assert.InRange(add.material.GetColor("_TintColor").a, 0.2f, 0.25f);
		}
		Assert.False(add.enabled);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CaterpillarPopsOutOnlyFromHiddenAndHangingsPlayTheirClipsInTurn()
	{
		Scene();
		GameObject caterpillar = Obj("Caterpillar", null, new Vector3(0, 1, 0));
		Collider leaf = caterpillar.AddComponent<BoxCollider>();
		Animator animator = caterpillar.AddComponent<Animator>();
		caterpillar.AddComponent<CaterpillarPeak>();
		GameObject chimes = Obj("Chimes", null, new Vector3(-4, 1.5f, 0));
		Collider rope = chimes.AddComponent<BoxCollider>();
		AudioSource source = chimes.AddComponent<AudioSource>();
		Hangings hangings = chimes.AddComponent<Hangings>();
		hangings.onTapClips = new[] { Clip("ding"), Clip("dong") };
		chimes.AddComponent<GenericInteractableObject>().onClick.AddListener(t => hangings.OnTap());
		Frames(1);
		TapOn(leaf);
		// The caterpillar pops only from its Hidden state. The pop sound comes 0.1 s later, and a
		// tap while in Peak adds no sound.
		Assert.False(animator.GetBool("Peak"));
		animator.Play("Hidden");
		TapOn(leaf);
		Assert.True(animator.GetBool("Peak"));
		Assert.Empty(Shots());
		EngineHost.Run(0.1f);
		Assert.Equal(new[] { "caterpillar_pop" }, Shots());
		animator.Play("Peak");
		TapOn(leaf);
		EngineHost.Run(0.2f);
		Assert.Single(Shots());

		foreach (string clip in new[] { "ding", "dong", "ding" })
		{
			TapOn(rope);
			Assert.Equal(clip, source.clip.name);
			Assert.True(source.isPlaying);
		}
	}
}
