/*
 * Drives the world with simulated touches and stepped frames and checks what follows. A box with
 * GenericInteractableObject writes its pointer callbacks into a shared list, so the first two
 * tests compare call order, including what a UI panel or disabled input blocks. Scenes from
 * ActivityTests and Level supply the bear, floor and camera for the walking, navigation-state,
 * camera, gaze and rub tests, and world points are turned into screen points through the main
 * camera so touches land where the test aims.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The world under the finger: touches, the bear's walk and states, the camera, the gaze, rubs.</summary>
public class WorldTests : EngineTest
{
	/// <summary>
	/// xUnit makes a new test class instance for each test, so this list starts empty every time.
	/// </summary>
	readonly List<string> calls = new List<string>();

	/// <summary>
	/// Compares by distance rather than per component, and the failure message shows both vectors.
	/// </summary>
	internal static void Close(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
	}

	/// <summary>
	/// Needs Camera.main, so it works only after a scene or camera has been made.
	/// </summary>
	internal static Vector2 On(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	/// <summary>The level's bear, camera and floor; the camera kept still.</summary>
	static Bear Meadow()
	{
		ActivityTests.Scene();
		Level.MakeFloor();
		// A moving camera would make screen points worked out once by On drift off their world
		// targets; one frame then lets the scene start.
		CameraBehaviour.Instance.enabled = false;
		Frames(1);
		return ActivityTests.bear;
	}

	/// <summary>A box in the middle of the screen whose parent forwards its touches to events.</summary>
	void Box()
	{
		Level.MakeCamera(new GameObject("Target").transform);
		GameObject go = new GameObject("Box");
		go.transform.position = Vector3.up;
		new GameObject("Part", typeof(BoxCollider)).transform.SetParent(go.transform, false);
		GenericInteractableObject box = go.AddComponent<GenericInteractableObject>();
		box.onPointerDown.AddListener(t => calls.Add("down"));
		box.onPointerDrag.AddListener(t => calls.Add("drag"));
		box.onPointerUp.AddListener(t => calls.Add("up"));
		box.onClick.AddListener(t => calls.Add("click"));
	}

	[Fact]
	public void TouchesBecomePointerCallsOnTheTouchedObject()
	{
		Box();
		// A tap yields down, up and click, while the drag that follows yields down, ten drags and
		// up, with no click.
		Tap(512, 384);
		Assert.Equal("down up click", string.Join(" ", calls));
		calls.Clear();
		Drag(new Vector2(512, 384), new Vector2(900, 384));
		Assert.Equal("down" + string.Concat(Enumerable.Repeat(" drag", 10)) + " up", string.Join(" ", calls));
	}

	[Fact]
	public void NothingReachesTheWorldThroughUIOrWhileInputIsOff()
	{
		Box();
		// The Image panel over the box's screen point takes the whole tap.
		GameObject panel = new GameObject("Panel", typeof(RectTransform), typeof(Image));
		panel.transform.position = new Vector3(512, 384, 0);
		Tap(512, 384);
		Assert.Empty(calls);
		panel.SetActive(false);
		EngineHost.TouchDown(0, new Vector2(512, 384));
		Frames(1);
		// Turning input off while the touch is still held sends up at once with no click, and a
		// tap while input stays off adds nothing.
		Camera.main.SendMessage("enableInput", false);
		Assert.Equal("down up", string.Join(" ", calls));
		EngineHost.TouchUp(0);
		Frames(1);
		Tap(512, 384);
		Camera.main.SendMessage("enableInput", true);
		Tap(512, 384);
		Assert.Equal("down up down up click", string.Join(" ", calls));
	}

	[Fact]
	public void TapOnTheFloorWalksTheBearThereTurningAndStoppingShort()
	{
		Bear bear = Meadow();
		Vector2 p = On(new Vector3(-6, 0, 0));
		// The cursor appears at the tapped floor point with the gaze one unit above it; a second
		// later the bear faces 270 degrees at speed 1.5 and the cursor is hidden.
		Tap(p.x, p.y);
		Assert.True(Cursor.Instance.gameObject.activeSelf);
		Close(new Vector3(-6, 0, 0), Cursor.Instance.transform.position);
		Close(new Vector3(-6, 1, 0), LookingManager.Instance.PointOfInterest);
		EngineHost.Run(1);
		Assert.Equal(270, bear.transform.eulerAngles.y, 0);
		Assert.Equal(1.5f, bear.animator.GetFloat("speed"));
		Assert.False(Cursor.Instance.gameObject.activeSelf);
		EngineHost.Run(2);
		// The bear stops at x -5, one unit short of the tapped -6, and the point of interest is
		// cleared to zero.
		Close(new Vector3(-5, 0, 0), bear.transform.position);
		Assert.Equal(0, bear.animator.GetFloat("speed"));
		Assert.Equal(Vector3.zero, LookingManager.Instance.PointOfInterest);
	}

	static void MoveTo(Vector3 world, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.TouchMove(0, On(world));
			Frames(1);
		}
	}

	[Fact]
	public void DraggingReAimsEveryFifteenHundredthsAndOnTheBackWallPastZFive()
	{
		Bear bear = Meadow();
		Vector3 a = new Vector3(-2, 0, -3), b = new Vector3(0, 0, -3), wall = new Vector3(-1, 1, 5);
		EngineHost.TouchDown(0, On(a));
		Frames(1);
		// Five frames at a new position leave the point of interest where it was, and ten frames
		// move it; for the wall point the result is (-1, 1, 1) rather than the touched point.
		MoveTo(b, 5);
		Close(a + Vector3.up, LookingManager.Instance.PointOfInterest);
		MoveTo(b, 5);
		Close(b + Vector3.up, LookingManager.Instance.PointOfInterest);
		MoveTo(wall, 5);
		Close(b + Vector3.up, LookingManager.Instance.PointOfInterest);
		MoveTo(wall, 5);
		Close(new Vector3(-1, 1, 1), LookingManager.Instance.PointOfInterest);
		EngineHost.TouchUp(0);
		EngineHost.Run(6);
		// After release the bear ends 0.95 to 1 unit from (-1, 0, 5), still at y 0.
		Assert.InRange(Vector3.Distance(new Vector3(-1, 0, 5), bear.transform.position), 0.95f, 1);
		Assert.Equal(0, bear.transform.position.y);
	}

	[Fact]
	public void NavStateWalksTheBearToTouchedNavTargetsUntilTheStateChanges()
	{
		ActivityTests.Scene();
		// The floor is destroyed, yet the tap below is still expected to walk the bear to about a
		// unit from (1, 0, 0).
		Object.DestroyImmediate(Level.MakeFloor());
		CameraBehaviour.Instance.enabled = false;
		Bear bear = ActivityTests.bear;
		StatePatternBear machine = bear.gameObject.AddComponent<StatePatternBear>();
		machine.bearNavState = bear.gameObject.AddComponent<BearNavState>();
		machine.bearNavState.walkingSpeed = 1.5f;
		GameObject post = new GameObject("Post", typeof(BoxCollider));
		post.transform.position = new Vector3(-4, 0.5f, 2);
		NavigationTarget target = post.AddComponent<NavigationTarget>();
		target.targetTransform = new GameObject("Spot").transform;
		target.targetTransform.position = new Vector3(-4, 0, 0);
		Frames(1);
		Vector2 p = On(new Vector3(1, 0, 0));
		Tap(p.x, p.y);
		EngineHost.Run(3);
		Assert.InRange(Vector3.Distance(new Vector3(1, 0, 0), bear.transform.position), 0.95f, 1);
		Assert.Equal(0, bear.transform.position.y);
		Assert.Equal(0, bear.animator.GetFloat("speed"));

		p = On(post.transform.position);
		Tap(p.x, p.y);
		// Tapping the post aims the gaze at its NavigationTarget's Spot, not at the post.
		Assert.Same(target.targetTransform, LookingManager.Instance.mainObjectOfInterest);
		EngineHost.Run(1);
		// Leaving the state with null stops movement at once but leaves the speed parameter at
		// 1.5, and the log holds one init and one end.
		machine.ChangeState(null);
		Vector3 stopped = bear.transform.position;
		EngineHost.Run(1);
		Assert.Equal(stopped, bear.transform.position);
		Assert.Equal(1.5f, bear.animator.GetFloat("speed"));
		Assert.Equal(new[] { "BearNavState inited", "BearNavState ended" }, EngineHost.Logs.Where(l => l.StartsWith("BearNavState")));
	}

	[Fact]
	public void CameraFollowsWithTiltMovesToAPoseResetsAndFades()
	{
		Transform bear = new GameObject("Bear").transform;
		CameraBehaviour rig = Level.MakeCamera(bear);
		Transform cam = rig.camTransform;
		// A device tilt of 0.4 on x is expected to put the camera at local x -0.2, on a rig that
		// trails the bear by (0, 3, -8).
		EngineHost.Acceleration = new Vector3(0.4f, -1, 0);
		bear.position = new Vector3(4, 0, 0);
		EngineHost.Run(3);
		Close(new Vector3(4, 3, -8), rig.transform.position);
		Close(new Vector3(-0.2f, 0.5f, 0), cam.localPosition);

		bool arrived = false;
		// The one-second override has not called back at 0.5 s but has at 1.05 s, and meanwhile
		// the rig stays at x 4 though the bear moved to 8.
		rig.OverrideCamera(new Vector3(0, 5, -5), new Vector3(20, 0, 0), 1, () => arrived = true);
		bear.position = new Vector3(8, 0, 0);
		EngineHost.Run(0.5f);
		Assert.False(arrived);
		EngineHost.Run(0.55f);
		Assert.True(arrived);
		Close(new Vector3(0, 5, -5), cam.position);
		Close(new Vector3(20, 0, 0), cam.eulerAngles);
		Assert.Equal(4, rig.transform.position.x, 2);

		// Reset snaps the rig to the bear at once but leaves the camera at the override pose, then
		// brings it back to the tilt offset within 1.1 s.
		rig.ResetCamera(1);
		Assert.Equal(8, rig.transform.position.x, 3);
		Close(new Vector3(0, 5, -5), cam.position);
		EngineHost.Run(1.1f);
		Close(new Vector3(-0.2f, 0.5f, 0), cam.localPosition);
		Close(new Vector3(0, -2, 8), rig.lookAtTarget.localPosition);
		bear.position = new Vector3(10, 0, 0);
		EngineHost.Run(3);
		Close(new Vector3(10, 3, -8), rig.transform.position);

		Color clear = new Color(1, 1, 1, 0);
		// Halfway through a half-second fade alpha is between 0.4 and 0.6; the renderer stays
		// active at white and turns off after fading back to clear.
		rig.Fade(clear, Color.white, 0.5f);
		EngineHost.Run(0.25f);
		Assert.InRange(rig.fadeRenderer.material.color.a, 0.4f, 0.6f);
		EngineHost.Run(0.3f);
		Assert.Equal(Color.white, rig.fadeRenderer.material.color);
		Assert.True(rig.fadeRenderer.gameObject.activeSelf);
		rig.Fade(Color.white, clear, 0.5f);
		EngineHost.Run(0.6f);
		Assert.False(rig.fadeRenderer.gameObject.activeSelf);
	}

	static Vector3 Human(Transform t) { return Geometry.EulerAnglesToHumanAngles(t.localEulerAngles); }

	[Fact]
	public void GazeGoesToTheObjectElseThePointElseAroundClampedConvergingBlinkingTilting()
	{
		// The seed fixes the blinking and look-around choices so the counts below repeat.
		Random.InitState(3);
		Bear bear = Level.MakeBear(Vector3.zero);
		Level.MakeCamera(bear.transform);
		LookingManager look = LookingManager.Instance;
		Frames(1);
		Assert.True(look.closedEyeLRenderer.enabled && !look.openEyeRRenderer.enabled);
		EngineHost.Run(0.1f);
		Assert.True(look.openEyeLRenderer.enabled && !look.closedEyeRRenderer.enabled);

		look.mainObjectOfInterest = new GameObject("Thing").transform;
		look.mainObjectOfInterest.position = new Vector3(3, 1.6f, 0);
		look.PointOfInterest = new Vector3(0, 1, 5);
		EngineHost.Run(1);
		// With both an object and a point set, the object wins, and the two eyes take different
		// yaw angles toward it.
		Assert.Equal(new Vector3(3, 1.6f, 0), look.lookingAtPoint);
		Assert.NotEqual(Human(look.eyeL).y, Human(look.eyeR).y, 1);
		look.mainObjectOfInterest = null;
		EngineHost.Run(2);
		Assert.Equal(new Vector3(0, 1, 5), look.lookingAtPoint);
		// With the object cleared the point is used, and the head and right eye both stop at -35
		// in yaw.
		Assert.Equal(-35, Human(look.bearsHead).y, 1);
		Assert.Equal(-35, Human(look.eyeR).y, 1);

		// A point 0.4 straight ahead of the midpoint between the eyes gives both eyes the same
		// local angles.
		look.PointOfInterest = (look.eyeL.position + look.eyeR.position) / 2 + bear.transform.forward * 0.4f;
		EngineHost.Run(1);
		Assert.Equal(look.eyeL.localEulerAngles, look.eyeR.localEulerAngles);

		look.SmoothTiltHead(20);
		look.Reset();
		HashSet<Vector3> seen = new HashSet<Vector3>();
		// Every look-around point is the camera position or lies on the plane x = 2 within y 0..2
		// and z -2..2, three to six distinct points in all, and the tilt asked for before Reset
		// still reaches 20.
		for (int i = 0; i < 600; i++)
		{
			Frames(1);
			Vector3 p = look.lookingAtPoint;
			seen.Add(p);
			Assert.True(Vector3.Distance(p, Camera.main.transform.position) < 0.01f
				|| (Mathf.Abs(p.x - 2) < 0.001f && p.y >= 0 && p.y <= 2 && Mathf.Abs(p.z) <= 2), p.ToString());
		}
		Assert.InRange(seen.Count, 3, 6);
		Assert.Equal(20, Human(bear.headGimbal).z, 1);
	}

	[Fact]
	public void RubbingTheBearClosesItsEyesWithTheRubSoundAndLiftingLiftsIt()
	{
		Random.InitState(1);
		ActivityTests.Scene();
		Bear bear = ActivityTests.bear;
		LookingManager look = LookingManager.Instance;
		AudioSource rub = bear.GetComponent<AudioSource>();
		rub.volume = 0;
		Frames(1);
		Vector2 at = On(bear.GetComponent<Collider>().bounds.center);
		EngineHost.TouchDown(0, at);
		Frames(1);
		for (int i = 0; i < 90; i++)
		{
			// PingPong moves the finger back and forth over 200 pixels in 20-pixel steps,
			// reversing every ten frames.
			EngineHost.TouchMove(0, at + Vector2.right * Mathf.PingPong(i * 20, 200));
			Frames(1);
			if (i == 30)
			{
				Assert.Equal(1, bear.animator.GetFloat("rubIntensity"));
				Assert.Equal(-1, bear.animator.GetFloat("rubX"));
				Assert.True(look.closedEyeLRenderer.enabled && !look.openEyeRRenderer.enabled);
				Assert.True(rub.isPlaying);
				Assert.InRange(rub.volume, 0.1f, 0.7f);
			}
		}
		// Volume, started at 0, reaches 1 and the head tilts to -40; holding still for 1.5 s drops
		// intensity and volume to 0 and stops the sound.
		Assert.Equal(1, rub.volume);
		Assert.Equal(-40, Human(bear.headGimbal).z, 0);
		EngineHost.Run(1.5f);
		Assert.Equal(0, bear.animator.GetFloat("rubIntensity"));
		Assert.False(rub.isPlaying);
		Assert.Equal(0, rub.volume);
		EngineHost.TouchUp(0);
		EngineHost.Run(0.5f);

		EngineHost.TouchDown(0, at);
		Frames(1);
		EngineHost.TouchMove(0, at + new Vector2(0, 64));
		Frames(1);
		// A 64-pixel upward drag gives 25.6/57.6 ≈ 0.444, and the larger (160, 100) move saturates
		// at 1 and reads as purely vertical.
		Assert.Equal(25.6f / 57.6f, bear.animator.GetFloat("liftProgress"), 3);
		EngineHost.TouchMove(0, at + new Vector2(160, 100));
		Frames(1);
		Assert.Equal(1, bear.animator.GetFloat("liftProgress"));
		Assert.Equal(0, bear.animator.GetFloat("liftXDirection"), 3);
		Assert.Equal(1, bear.animator.GetFloat("liftYDirection"), 3);
		EngineHost.TouchUp(0);
		// After release the lift eases back, partway after six frames and at 0 after 0.3 s more.
		Frames(6);
		Assert.InRange(bear.animator.GetFloat("liftProgress"), 0.1f, 0.9f);
		EngineHost.Run(0.3f);
		Assert.Equal(0, bear.animator.GetFloat("liftProgress"));

		Tap(at.x, at.y);
		EngineHost.TouchDown(0, at);
		Frames(1);
		// After a tap, a new touch on the bear reaches near-full rub intensity within one frame.
		Assert.InRange(bear.animator.GetFloat("rubIntensity"), 0.9f, 1);
	}
}
