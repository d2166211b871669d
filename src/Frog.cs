/*
 * Runs the frog's coloring activity and later hops it along behind the bear. Tapping an idle frog
 * while the bear is interactable sends the bear over. Once it arrives, the camera swoops to the
 * pond, the pond colliders turn on, and the camera callback switches the frog to Interacting. Each
 * tap while the animator shows Idle advances interactionProgress. Step 1 turns the frog and moves
 * the camera, steps 2–4 jump to the waterlilies and raise the dissolve value, and step 5 jumps to
 * shore, fully reveals the frog, then fades to white and joins the line. While following, Update
 * hops the frog toward its follower target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Frog : Animal {
	public Transform camRefTransform;
	public Transform[] pondCamRefTransforms;
	public Transform[] waterlilyTransforms;
	public Transform finalShoreTransform;
	public GameObject shadowGO;
	public Renderer frogRenderer;
	public ParticleBurst greenParticles;
	public Collider[] pondColliders;
	public AudioClip[] paintProgressAudioClips;
	public AudioClip frogSplashAudioClip;
	public float jumpDistance = 0.3f;
	public float particleScaleMultiplier = 0.2f;
	
	private int interactionProgress;
	private bool isInAir;
	private int jumpAnimID;
	/// <summary>
	/// Property id for the dissolve value, cached in Start.
	/// </summary>
	private int shaderMaskHash;

	public override void Start() {
		base.Start();
		shaderMaskHash = Shader.PropertyToID("_DisolveT");
		// sharedMaterial changes the material asset itself, so every renderer using it sees the
		// value; it is reset to 0 at Start.
		frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 0);
		for (var i = 0; i < pondColliders.Length; i++) {
			// The pond colliders stay off until BearApproached and go off again at the end of
			// FadeTransitionAndResetQueue.
			pondColliders[i].enabled = false;
		}
	}

	private void Update() {
		if (state == State.Following && !isInAir) {
			// The frog hops only when more than half a jump from target and lands half a jump past
			// it. With target 3 and jumpDistance 0.3, x 2.8 < 2.85 so it hops to 3.15.
			// Vector3.right * x sets y and z to 0.
			if (transform.position.x < followScript.targetXPosition - jumpDistance * 0.5f) {
				StartCoroutine(JumpToPosition(
					Vector3.right * (followScript.targetXPosition + jumpDistance * 0.5f)));
			} else if (transform.position.x > followScript.targetXPosition + jumpDistance * 0.5f) {
				StartCoroutine(JumpToPosition(
					Vector3.right * (followScript.targetXPosition - jumpDistance * 0.5f)));
			}
		}
	}

	public override void FullColor() {
		base.FullColor();
		frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 1);
	}

	public override void EndAreaSequnce() {
		if (state == State.Locked) {
			AppearInEndEreaInLockedState();
		} else {
			state = State.EndArea;
			// Bumping the id makes any running JumpToPosition stop without snapping to its target.
			jumpAnimID++;
			transform.position = endSeqRefTransform.position;
			transform.rotation = endSeqRefTransform.rotation;
		}
	}
	
	private IEnumerator JumpToPosition(Vector3 targetPos) {
		// Each jump captures its own id; a newer jump or EndAreaSequnce changes jumpAnimID, so the
		// older loop exits and skips the final snap and isInAir reset.
		jumpAnimID++;
		var internalID = jumpAnimID;
		
		var startPos = transform.position;
		var dir = targetPos - startPos;
		dir.y = 0;
		transform.rotation = Quaternion.LookRotation(dir);
		var t = 0.0f;
		var d = 0.67f;
		animator.SetTrigger("JumpNow");
		isInAir = true;
		while (t < d && jumpAnimID == internalID) {
			// t is advanced after the lerp, so the last frame stops short of 1 and the snap below
			// finishes the move.
			transform.position = Vector3.Lerp(startPos, targetPos, t / d);
			t += Time.deltaTime;
			yield return null;
		}

		if (jumpAnimID == internalID) {
			transform.position = targetPos;
			isInAir = false;
		}
	}

	public override void OnPointerDown(InputManager.MyTouch touch) {
		base.OnPointerDown(touch);

		Debug.Log("OnPointerDown(" + touch.position + ")");
		
		// Start the coloring activity
		if (state == State.Idle && Bear.Instance.interactable) {
			LookingManager.Instance.Reset();
			LookingManager.Instance.mainObjectOfInterest = gameObject.transform;
			// Since his is an animal with a main game mechanic, have the bear go to him before starting the activity
			Bear.Instance.ApproachAnimal(transform,
				BearApproached);
		}
		
		// Reveal parts of Frog
		if (state == State.Interacting) {
			// Only work if not busy
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
				interactionProgress++;
				if (interactionProgress == 1) {
					animator.SetTrigger("JumpLowNow");
					
					// Rotate the frog to face us
					StartCoroutine(AnimateRotationTo(
						Vector3.up*90, 0.3f));
					
					// Move the camera
					CameraBehaviour.Instance.OverrideCamera(
						pondCamRefTransforms[interactionProgress-1].position,
						pondCamRefTransforms[interactionProgress-1].eulerAngles,
						2, null);
				} else if (interactionProgress > 1 && interactionProgress < 5) {
					CameraBehaviour.Instance.OverrideCamera(
						pondCamRefTransforms[interactionProgress-1].position,
						pondCamRefTransforms[interactionProgress-1].eulerAngles,
						2, null);
					// Progress 2–4 uses waterlilies 0–2 and camera refs 1–3.
					StartCoroutine(JumpOnWaterlily(
						waterlilyTransforms[interactionProgress-2]));
				} else if(interactionProgress == 5) {
					StartCoroutine(FinalJumpOnShore());
				}

				if (interactionProgress > 1) {
					// Taps 2–5 play clips 0–3, clamped to the last clip if there are fewer.
					MusicManager.Instance.PlayClip(paintProgressAudioClips[
						Mathf.Clamp(interactionProgress-2, 0, paintProgressAudioClips.Length-1)], 1.0f);	
				}
			}
		}
	}

	private void BearApproached() {
		Debug.Log("BearApproached()");

		// Bear taps stay off until FadeTransitionAndResetQueue turns them back on.
		Bear.Instance.interactable = false;
		// Have camera swoop to show part of the pond
		CameraBehaviour.Instance.OverrideCamera(
			camRefTransform.position,
			Vector3.zero,
			2,
			StartColoringActivity);

		for (var i = 0; i < pondColliders.Length; i++) {
			pondColliders[i].enabled = true;
		}
	}

	public override void StartColoringActivity() {
		Debug.Log("StartColoringActivity");
		
		// Have the frog go into interactable mode where he comes out the water revealing stuff
		state = State.Interacting;
	}

	private IEnumerator FadeTransitionAndResetQueue() {
		// The timeline waits 1 s, then fades to white over 0.5 s. Under the white, it re-enables
		// the bear, joins the line and resets the camera. It then fades back over 1 s, adding the
		// music loop 0.5 s into that fade.
		yield return new WaitForSeconds(1.0f);
		var whiteTransparent = new Color(1, 1, 1, 0);
		CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);

		yield return new WaitForSeconds(0.5f);

		Bear.Instance.interactable = true;
		FollowBear();
		CameraBehaviour.Instance.ResetCamera(0);
		CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1);
		
		yield return new WaitForSeconds(0.5f);

		MusicManager.Instance.AddClipToMusic(loopMusicClipName, this);

		for (var i = 0; i < pondColliders.Length; i++) {
			pondColliders[i].enabled = false;
		}
	}

	public override void FollowBear() {
		base.FollowBear();
		// Snaps to the target x set during the join, with y and z at 0, so Update starts at rest
		// on target.
		transform.position = followScript.targetXPosition * Vector3.right;
	}

	private IEnumerator AnimateRotationTo(Vector3 targetEuler, float duration) {
		var startRotation = transform.rotation;
		var targetRotation = Quaternion.Euler(targetEuler);
		var time = 0.0f;
		while (time < duration) {
			// Yielding first means the rotation begins next frame; Quaternion.Lerp clamps the
			// final ratio at 1.
			yield return null;
			time += Time.deltaTime;
			transform.rotation = Quaternion.Lerp(startRotation, targetRotation, time / duration);
		}
	}

	private IEnumerator JumpOnWaterlily(Transform lilyTransform) {
		// Jump into position
		transform.SetParent(null);
		var startPos = transform.position;
		var time = 0.0f;
		var duration = 0.67f;
		animator.SetTrigger("JumpNow");
		shadowGO.SetActive(false);
		while(time < duration) {
			// The lily position is read each frame, so the frog tracks the lily if it moves.
			transform.position = Vector3.Lerp(startPos, lilyTransform.position, time / duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		MusicManager.Instance.PlayClip(frogSplashAudioClip, 1.0f);
		
		// Set frog's parent to the waterlily
		transform.SetParent(lilyTransform);
		// Snapped to the lily origin because the lerp stops short of it.
		transform.localPosition = Vector3.zero;
		
		// Push waterlily down and...
		lilyTransform.position += Vector3.down * 0.1f;
		
		// Reveal more of Frog
		if (interactionProgress == 2) {
			frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 0.3f);
		} else if (interactionProgress == 3) {
			frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 0.4f);
		} else if (interactionProgress == 4) {
			frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 0.9f);
		}
	}

	private IEnumerator FinalJumpOnShore() {
		// Jump into position
		transform.SetParent(null);
		var startPos = transform.position;
		var time = 0.0f;
		var duration = 0.67f;
		
		animator.SetTrigger("JumpNow");
		shadowGO.SetActive(true);
		while(time < duration) {
			transform.position = Vector3.Lerp(startPos, finalShoreTransform.position, time / duration);
			time += Time.deltaTime;
			yield return null;
		}
		// The position is snapped because the lerp stops short of the shore point.
		transform.position = finalShoreTransform.position;
		
		frogRenderer.sharedMaterial.SetFloat(shaderMaskHash, 1);

		StartCoroutine(FadeTransitionAndResetQueue());
	}
}
