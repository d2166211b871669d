/*
 * Runs a bird's interaction sequence. While it is idle, a hint repeats until the player taps it. A
 * tap makes the bear approach. On arrival the camera moves to a close-up and calls
 * StartColoringActivity, which swaps the main collider for the reveal colliders. Once each
 * distinct reveal part reports in, a white fade hides the switch to following the bear and
 * restores the colliders. In the end area the bird sits on a swing that touches drag and taps
 * punch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bird : Animal
{
	public float flightHeight = 1.5f;

	public Collider mainCollider;

	public Collider[] revealColliders;

	public Transform camRefTransform;

	public Swing swing;

	public Collider treeCollider;

	private int colorPartsRevealed = 0;

	private Transform bearTransform;
	private Vector3 followingVeloity = Vector3.zero;

	private Plane swingPlane;

	public float swingPunchAmount = 30;

	List<int> revealSoundHelper = new List<int>();

	List<int> revealColorpartHelper = new List<int>();
	public override void Start ()
	{
		base.Start ();

		bearTransform = Bear.Instance.transform;

		treeCollider.enabled = true;

		// Drags in the end area are projected onto this plane through the swing, facing along its
		// forward axis.
		swingPlane = new Plane(swing.transform.forward,swing.transform.position);

		AnimalTapHint ();

	}

	public virtual void AnimalTapHint ()
	{
		StartCoroutine (DoAnimalTapHint ());
	}

	IEnumerator DoAnimalTapHint ()
	{
		// Shows the tap hint every 7 seconds until the player has tapped a bird. While the bird is
		// off screen it polls every 0.2 seconds instead.
		while (!HintManager.Instance.AnimalTapFiguredOut)
		{
			while (!IsOnScreen ())
			{
				yield return new WaitForSeconds (0.2f);
			}
			HintManager.Instance.DoTapHintOnMovingObject (mainCollider.bounds.center);
			yield return new WaitForSeconds (7);
		}
	}

	bool IsOnScreen()
	{
		Vector2 screenBounds = new Vector2 (Screen.width,Screen.height);
		Vector2 screenPos = Camera.main.WorldToScreenPoint (transform.position);

		// On screen means inside the inner 90 percent of the screen. For example, on a 1000 pixel
		// wide screen x must lie between 50 and 950.
		return screenPos.x > screenBounds.x * 0.05f && screenPos.x < screenBounds.x * 0.95f && screenPos.y > screenBounds.y * 0.05f && screenPos.y < screenBounds.y * 0.95f;
	}

	void Update ()
	{
		if (state == State.Following)
		{
			// Follows followScript's x at a fixed height and z of 0, and turns to face whichever
			// side the bear is on.
			Vector3 desiredPos = new Vector3 (followScript.targetXPosition,flightHeight,0);
			transform.position = Vector3.SmoothDamp (transform.position,desiredPos,ref followingVeloity,0.6f);
			Vector3 targetEuler = transform.eulerAngles;
			targetEuler.y = (bearTransform.position.x > transform.position.x) ? 90 : -90;
			transform.eulerAngles = targetEuler;
		}

	}

	public override void EndAreaSequnce ()
	{
		state = State.EndArea;
		transform.SetParent (endSeqRefTransform);
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		animator.SetTrigger ("EndAreaMode");
		swing.SetAngle (15);
	}

	public override void OnPointerDown (InputManager.MyTouch touch)
	{
		base.OnPointerDown (touch);

		if (state == State.Idle)
		{
			if (Bear.Instance.interactable)
			{
				LookingManager.Instance.Reset ();
				LookingManager.Instance.mainObjectOfInterest = gameObject.transform;
				// The hint counts as figured out on any tap while idle, even when the bear
				// cannot approach.
				Bear.Instance.ApproachAnimal (transform,BearApproached);
			}
			HintManager.Instance.AnimalTapFiguredOut = true;
		}
	}

	public override void OnPointerDrag (InputManager.MyTouch touch)
	{
		base.OnPointerDrag (touch);

		if (state == State.EndArea)
		{
			Vector3 targetPos = transform.position;

			Ray ray = Camera.main.ScreenPointToRay (touch.position);
			float intersection;
			// If the ray misses the plane, targetPos stays at the bird's own position.
			if (swingPlane.Raycast(ray,out intersection))
			{
				targetPos = ray.GetPoint (intersection);
			}

			// Vector3.Angle gives an unsigned angle from straight down, between 0 and 180, and it
			// is negated when the point is left of the pivot. A point level with the pivot on its
			// right gives 90, and on its left gives -90.
			float targetAngle = Vector3.Angle (Vector3.down,(targetPos - swing.transform.position));
			if (targetPos.x < swing.transform.position.x)
			{
				targetAngle *= -1;
			}
			swing.SetAngle (targetAngle);
		}
	}
	public void BearApproached ()
	{
		// The tree collider stays off for the rest of the interaction, and nothing here turns it
		// back on.
		treeCollider.enabled = false;
		Debug.Log ("BearApproached()");
		animator.SetBool ("InteractionMode", true);

		Bear.Instance.interactable = false;

		// The camera eases to camRefTransform over 2 seconds with zero rotation, then starts the
		// coloring activity.
		CameraBehaviour.Instance.OverrideCamera(camRefTransform.position,Vector3.zero,2,StartColoringActivity);
	}

	public override void StartColoringActivity ()
	{
		Debug.Log ("StartColoringActivity");
		state = State.Interacting;
		mainCollider.enabled = false;
		for (int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = true;
		}
	}

	public void TappedOnColorRevealPart (int i)
	{
		// Only the first two distinct parts tapped play a clip, each a different one. Later
		// distinct parts and repeat taps play nothing.
		if (!revealSoundHelper.Contains (i))
		{
			if (revealSoundHelper.Count == 0)
			{
				MusicManager.Instance.PlayClip ("bb_bird_colour_01",1);
			}
			if (revealSoundHelper.Count == 1)
			{
				MusicManager.Instance.PlayClip ("bb_bird_colour_02",1);
			}
			revealSoundHelper.Add (i);
		}
	}

	public void ColorPartRevealed (int i)
	{
		// Duplicate indices are ignored, so the count tracks distinct parts. The sequence finishes
		// when it reaches the number of reveal colliders.
		if (revealColorpartHelper.Contains (i))
		{
			return;
		}
		revealColorpartHelper.Add(i);

		colorPartsRevealed++;
		if (colorPartsRevealed >= revealColliders.Length)
		{
			Debug.Log ("Bird Color Revealing Finished!");
			StartCoroutine (FadeTransitionAndResetQueue());
		}
	}

	IEnumerator FadeTransitionAndResetQueue()
	{
		// The switch back happens while the screen is fully white: it fades in over 0.5 seconds,
		// then the bear is re-enabled, the bird starts following and the camera resets instantly,
		// then the screen fades out over 1 second.
		yield return new WaitForSeconds(1);
		Color whiteTransparent = new Color(1,1,1,0);
		CameraBehaviour.Instance.Fade(whiteTransparent,Color.white,0.5f);
			yield return new WaitForSeconds(0.5f);
			Bear.Instance.interactable = true;
		FollowBear();
		ParticleBurst.HideAllParticles();
		CameraBehaviour.Instance.ResetCamera(0);
		CameraBehaviour.Instance.Fade (Color.white,whiteTransparent,1);
		yield return new WaitForSeconds(0.5f);
		MusicManager.Instance.AddClipToMusic(loopMusicClipName,this);
		mainCollider.enabled = true;
		for (int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = false;
		}
	}

	public virtual void FollowBear ()
	{
		base.FollowBear ();
		animator.SetTrigger ("FlyStart");
		// The bird snaps to the follow point, so Update's smoothing starts from there.
		transform.position = new Vector3(followScript.targetXPosition,flightHeight,0);
	}

	public override void DoOnTapAction ()
	{
		base.DoOnTapAction ();

		if (state == State.EndArea)
		{
			swing.Punch (swingPunchAmount);
		}

	}
}
