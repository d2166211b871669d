/*
 * Runs a tap-and-drag minigame for a cat on a tree, driven by pointer callbacks. The bear walks to
 * the cat, and the camera moves in before interaction is enabled. A first tap makes the cat jump
 * into a basket. Dragging, or the bounce on release, moves the basket down, and its height sets a
 * progress value that drives a material dissolve. Past 0.99 progress the scene fades out, and the
 * cat starts following the bear. The shared state field moves Idle → Interacting → DND while the
 * cat jumps → Interacting once it is in the basket → DND when finished.
 */
using UnityEngine;
using System.Collections;

public class CatOnTree : MonoBehaviour, IInteractable {

	public Transform headTransform;
	public Transform approachingTransform;
	public Transform camRefTransform;
	public Animator animator;
	public float basketMinYPos;
	public float basketMaxYPos;
	public WalkingCat walkingCatScript;
	public GameObject catInBasket;
	public Renderer catRenderer;
	public ParticleBurst particleBurst;
	public AudioClip[] paintProgressAudioClips;
	
	/// <summary>
	/// Gates every pointer handler; DND blocks input during the jump animation and after
	/// completion.
	/// </summary>
	State state = State.Idle;
	bool isInBasket;
	public float particleScaleMultiplier = 0.5f;
	/// <summary>
	/// World-space touch point at drag start, projected at the depth stored in initRayMagnitude.
	/// </summary>
	Vector3 init3DDragPos;
	float initRayMagnitude;
	Vector3 lastBasketPos;
	/// <summary>
	/// Incremented by each PunchBasket run so that any earlier run sees a changed ID and stops
	/// moving the basket.
	/// </summary>
	int punchBasketDownID;

	bool fading;
	bool dragInited;
	/// <summary>
	/// 1 at basketMinYPos and 0 at basketMaxYPos, recomputed from the basket height in DoProgress.
	/// </summary>
	float normalizedProgress;
	Animal animal;
	float particleProgress;
	float prevProgress;

	enum State {
		Idle,
		Interacting,
		DND
	}

	void Awake () {
		// Resets the shared material's dissolve parameter so the cat starts fully undissolved.
		catRenderer.sharedMaterial.SetFloat ( "_DisolveT", 0f);
	}

	// Use this for initialization
	void Start () {
		animal = this.GetComponent<Animal>();
	}

	public void OnPointerDown (InputManager.MyTouch touch) {
		Debug.Log("OnPointerDown(" + touch.position + ")");


		// A locked animal passes the tap to the Animal component and skips the minigame entirely.
		if (animal.state == Animal.State.Locked)
		{
			animal.OnPointerDown(touch);
			return;
		}


		if ( state == State.Idle && Bear.Instance.interactable) {

			LookingManager.Instance.Reset();
			LookingManager.Instance.mainObjectOfInterest = headTransform;
			Bear.Instance.ApproachAnimal (approachingTransform, BearApproached);

		}

		if (state == State.Interacting) {
			if (!isInBasket) {
				animator.SetTrigger("JumpToBasket");
				state = State.DND;
				StartCoroutine (WaitForCatInBasket ());
			} else {
				// Stores the camera distance so that drag points projected later lie at the same
				// depth, making screen movement map to a steady world-space offset.
				initRayMagnitude = (transform.position - Camera.main.transform.position).magnitude;
				Debug.Log("initRayMagnitude: " + initRayMagnitude);
				init3DDragPos = Camera.main.ScreenToWorldPoint(new Vector3 (touch.position.x,  touch.position.y, initRayMagnitude));
				lastBasketPos = transform.position;
				dragInited = true;

			}
		}
	}

	public void OnPointerDrag (InputManager.MyTouch touch) {
		
		// dragInited is only set by a tap on the basket, so drags that start before the cat is in
		// the basket are ignored.
		if (state == State.Interacting && isInBasket && dragInited) {
			Vector3 final3DDragPos = Camera.main.ScreenToWorldPoint(new Vector3 (touch.position.x,  touch.position.y, initRayMagnitude));
			float yDiff = final3DDragPos.y - init3DDragPos.y;
			DebugExtension.DebugPoint(final3DDragPos, 1f, 0f, false);
			Vector3 newPos = lastBasketPos;
			// Only the y-coordinate follows the drag, measured from the basket position at tap
			// time. Example: min 0, max 10, start y 6, drag −8 gives y clamped to 0.
			newPos.y = Mathf.Clamp (newPos.y + (yDiff), basketMinYPos, basketMaxYPos);
			transform.position = newPos;

			DoProgress();
			if (normalizedProgress > 0.99f)
				MusicManager.Instance.PlayClip(paintProgressAudioClips[paintProgressAudioClips.Length-1],1f);
			
		}
		
	}

	public void OnPointerUp (InputManager.MyTouch touch) {
		
		if (isInBasket && state == State.Interacting) {
			// The basket bounces down if the drag moved it less than 10% of its range, or if it
			// ended in the bottom 10%. Example: range 10, moved 0.5 → bounce.
			if ((lastBasketPos - transform.position).magnitude < (basketMaxYPos - basketMinYPos) *0.1f || transform.position.y < basketMinYPos + (basketMaxYPos - basketMinYPos) *0.1f) {
				// Bounce back lower/upper bound
				if (normalizedProgress < 0.45f)
					StartCoroutine(PunchBasket(-0.226f));
				else
					StartCoroutine(PunchBasket(-0.55f));
			} else {
				if (state == State.Interacting) {
					// Picks a clip in proportion to progress. Example: 5 clips at progress 0.6
					// gives floor(4 × 0.6) = 2.
					int index = Mathf.Clamp( Mathf.FloorToInt((paintProgressAudioClips.Length-1) * normalizedProgress) , 0, paintProgressAudioClips.Length-1);
					MusicManager.Instance.PlayClip(paintProgressAudioClips[Mathf.Clamp(index, 0, paintProgressAudioClips.Length-1)],1f);
				}
			}
		}
	}

	void BearApproached () {
		Debug.Log("BearApproached()");

		Bear.Instance.interactable = false;
		// The activity only becomes interactive after the camera override's 2-second move calls
		// StartColoringActivity.
		CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, Vector3.zero, 2f, StartColoringActivity);

	}

	void StartColoringActivity () {

		Debug.Log("StartColoringActivity");

		state = State.Interacting;
		// Hide Follower
		for (int i = 0; i < Follower.allFollowers.Count; i++) {
			// Hides only followers whose z is less than the cat's.
			if (Follower.allFollowers[i].transform.position.z < transform.position.z) {
				Hidable hidable = Follower.allFollowers[i].gameObject.GetComponentInChildren<Hidable>();
				if (hidable != null)
					hidable.Hide();

			}
		}
	}

	IEnumerator WaitForCatInBasket () {
		// Waits out the JumpToBasket animation; input stays blocked as DND until then.
		yield return new WaitForSeconds(1.6f);
		isInBasket = true;
		state = State.Interacting;
	}

	IEnumerator PunchBasket (float normalizedAmount) {
		punchBasketDownID ++;
		int internalID = punchBasketDownID;
		// A negative amount lowers the basket. Example: −0.226 with range 10 moves it by −2.26
		// over |−0.226 × 2| = 0.452 s.
		float changeInYPos = normalizedAmount * (basketMaxYPos - basketMinYPos);
		float time = 0f;
		float duration = Mathf.Abs(normalizedAmount * 2f);
		Vector3 startPos = transform.position;
		// The sound is chosen from the progress expected after the bounce, so the current progress
		// plus the bounce amount.
		int audioEffectIndex =  Mathf.Clamp(Mathf.FloorToInt((paintProgressAudioClips.Length-1) * (-normalizedAmount + normalizedProgress)), 0, paintProgressAudioClips.Length-1) ;
		MusicManager.Instance.PlayClip(paintProgressAudioClips[Mathf.Clamp(audioEffectIndex, 0, paintProgressAudioClips.Length-1)],1f);
		Debug.Log ("Future progress: " + (-normalizedAmount + normalizedProgress) + ", audioEffectIndex: " + audioEffectIndex  );
		while (time < duration && internalID == punchBasketDownID) {
			Vector3 pos = transform.position;
			pos.y = Tween.QuadOut(time, startPos.y, changeInYPos, duration);
			pos.y = Mathf.Clamp(pos.y, basketMinYPos, basketMaxYPos);
			transform.position = pos;


			DoProgress();


			// Completion inside DoProgress sets DND, which bumps the ID and ends this loop.
			if (state == State.DND)
				punchBasketDownID ++; // This will stop the motion when the Cat Up animation is triggered
			time += Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact end height unless a newer bounce took over.
		if (internalID == punchBasketDownID) {
			Vector3 pos = transform.position;
			pos.y = startPos.y + changeInYPos;
			pos.y = Mathf.Clamp(pos.y, basketMinYPos, basketMaxYPos);
			transform.position = pos;

			DoProgress();

		}
	}

	void DoProgress () {
		// Example: min 0, max 10, y 2.5 gives 1 − 0.25 = 0.75.
		normalizedProgress = 1f - ((transform.position.y - basketMinYPos) / (basketMaxYPos - basketMinYPos));

		Debug.Log ("normalizedProgress: " + normalizedProgress);
		

		// Accumulates only increases in progress; upward moves add nothing.
		particleProgress += Mathf.Clamp(normalizedProgress - prevProgress, 0, 1);
		prevProgress = normalizedProgress;

		if (normalizedProgress > 0.99f) {
			Debug.LogWarning("CatDown!!!");
			state = State.DND;


			// The fading flag keeps repeated progress updates from starting overlapping fades.
			if (!fading)
				StartCoroutine(FadeTransitionAndResetQueue(1f));

			
		}

		// The square root makes the dissolve grow quickly at first. Example: 0.25 progress gives
		// 0.5.
		catRenderer.sharedMaterial.SetFloat ("_DisolveT", Mathf.Sqrt(normalizedProgress));

	}

	IEnumerator FadeTransitionAndResetQueue (float delay) {

		fading = true;
		yield return new WaitForSeconds(delay);

		Color whiteTransparent = new Color (1f, 1f, 1f, 0f);
		// Fades to opaque white, then swaps the scene state out of view before fading back.
		CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);
		yield return new WaitForSeconds(0.5f);
		Bear.Instance.interactable = true;
		catInBasket.SetActive(false);
		NavMeshObstacle navObstacle = GetComponent<NavMeshObstacle>();

		// The finished cat becomes a navmesh obstacle, and its colliders stop receiving taps.
		navObstacle.enabled = true;
		foreach (Collider c in GetComponents<Collider>()) {
			c.enabled = false;
		}
		FollowBear();
		particleBurst.HideParticles();
		CameraBehaviour.Instance.ResetCamera(0);
		CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);
		yield return new WaitForSeconds(0.5f);
		MusicManager.Instance.AddClipToMusic("cat_song_full", walkingCatScript);

	}

	void FollowBear () {
		Debug.Log("Following Bear Starts Here!");
		state = State.DND;
		walkingCatScript.Follow(Bear.Instance.transform);

		for (int i = 0; i < Follower.allFollowers.Count; i++) {
			// Snaps each follower to its target x and to z = 0 before they are shown again.
			Follower.allFollowers[i].transform.position = new Vector3 (Follower.allFollowers[i].targetXPosition, Follower.allFollowers[i].transform.position.y, 0);
		}
		LookingManager.Instance.Reset();
		for (int i = 0; i < Follower.allFollowers.Count; i++) {
			Hidable hidable = Follower.allFollowers[i].gameObject.GetComponentInChildren<Hidable>();
			if (hidable != null)
				hidable.Show();

		}
	}

	public void OnPointerUpAsButton (InputManager.MyTouch touch) {
		
	}
}
