/*
 * Runs a fish in a bowl. While following, the bowl is eased toward the follow target and faces the
 * bear. During the activity, taps made while the fish plays Peek advance interactionProgress. Taps
 * 1–3 jump the fish to successive ponds, and tap 4 jumps it back into the bowl and schedules the
 * fade that returns to following. The fish's texture changes with each landing. Water colliders
 * are on only from the approach to the end of the finish.
 */
using System.Collections;
using UnityEngine;
public class Fish : Animal
{
    public Transform camRefTransform;
	public Transform[] pondCamRefTransforms;

	public Transform[] pondTransforms;
	public Transform waterInBowlTransform;
	public Splash splashInstance;
	public Animator bowlAnimator;
    public Transform bowlTransform;
    public Renderer fishRenderer;
	public Texture2D bwTexture;
	public Texture2D blueTexture;
	public Texture2D greenTexture;
	public Texture2D orangeTexture;
	public Collider[] waterColliders;
	public AudioClip[] paintProgressAudioClips;

	int interactionProgress;
    Transform splashWaterTransform;
    float prevXPos;
    float speed;
    int speedHash;
    Vector3 bowlEuler;
    Transform bearTransform;
    Vector3 followingVeloity = Vector3.zero;

	public override void Start()
    {
        base.Start();
        speedHash = Animator.StringToHash("speed");
        bearTransform = Bear.Instance.transform;
        // A Locked fish keeps its texture; every other fish starts on bwTexture.
        if(state != State.Locked)
            fishRenderer.material.mainTexture = bwTexture;
		for (int i = 0; i < waterColliders.Length; i++)
		{
			waterColliders[i].enabled = false;
		}
	}

	void Update()
    {
        if (state == State.Following)
        {
            Vector3 targetPos = new Vector3(followScript.targetXPosition, 0, 0);
            // While following, the bowl rather than the fish moves, easing toward the target x on
            // the y = 0, z = 0 line.
            bowlTransform.position = Vector3.SmoothDamp(bowlTransform.position, targetPos, ref followingVeloity, 0.3f);

            // Speed comes from the bowl's actual movement, signed by direction.
            speed = (bowlTransform.position.x - prevXPos) / Time.deltaTime;
            prevXPos = bowlTransform.position.x;

            bowlAnimator.SetFloat(speedHash, speed);
            bowlEuler = bowlTransform.eulerAngles;
            bowlEuler.y = bearTransform.position.x > bowlTransform.position.x ? 90f : -90f;
            bowlTransform.eulerAngles = bowlEuler;
        }
    }

    public override void EndAreaSequnce()
    {
		bowlAnimator.SetFloat(speedHash, 0);
		bowlTransform.position = endSeqRefTransform.position;
        bowlTransform.rotation = endSeqRefTransform.rotation;
        
        // An unlocked fish switches to EndArea; a locked fish is instead placed in the bowl water
        // and set to idle.
        if (state != State.Locked)
            state = State.EndArea;
        else
        {
			transform.SetParent(waterInBowlTransform);
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
			animator.SetTrigger("ToIdle");
		}
	}

    public override void FullColor()
    {
        base.FullColor();
        fishRenderer.material.mainTexture = orangeTexture;
    }

    public override void OnPointerDown(InputManager.MyTouch touch)
    {
        base.OnPointerDown(touch);
        Debug.Log("OnPointerDown(" + touch.position + ")");

        if (state == State.Idle && Bear.Instance.interactable)
        {
            LookingManager.Instance.Reset();
            LookingManager.Instance.mainObjectOfInterest = gameObject.transform;
            Bear.Instance.ApproachAnimal(transform, BearApproached);
        }

		if (state == State.Interacting)
		{
			// Taps 1–3 move the camera and jump to pond entries 0–2, so both arrays need three
			// entries. Tap 4 jumps into the bowl and finishes 5 s later.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Peek"))
			{
				interactionProgress++;
				if (interactionProgress < 4)
				{
					CameraBehaviour.Instance.OverrideCamera(pondCamRefTransforms[interactionProgress - 1].position, pondCamRefTransforms[interactionProgress - 1].eulerAngles, 2f, null);
					StartCoroutine(JumpSomewhere(pondTransforms[interactionProgress - 1], "JumpNow", true));
				}
				else if(interactionProgress == 4)
				{
					StartCoroutine(JumpSomewhere(waterInBowlTransform, "JumpToBowl", false));
                    StartCoroutine(FadeTransitionAndResetQueue(5f));
                }

				// The clip index is clamped, so later taps replay the last clip. Example: with
				// three clips, a fifth tap uses index min(4, 2) = 2.
				MusicManager.Instance.PlayClip(paintProgressAudioClips[Mathf.Clamp(interactionProgress - 1, 0, paintProgressAudioClips.Length - 1)]);
			}

		}
    }



	/// <summary>
	/// Moves the fish in a straight line to the target over 1.43 s, re-reading the target's
	/// position every frame, then parents it there. Zeroing dir.y turns the fish only horizontally.
	/// splashWaterTransform records the target for Splash.
	/// </summary>
	IEnumerator JumpSomewhere(Transform targetTransform,  string trigger, bool bob)
	{
		// Unparent yourself
		transform.SetParent(null);

		// Cache start position
		Vector3 startPos = transform.position;

		// Reset tge timer
		float time = 0f;
		float duration = 1.43f;
		animator.SetTrigger(trigger);
        Vector3 dir = targetTransform.position - transform.position;
        dir.y = 0;
        transform.rotation = Quaternion.LookRotation(dir);
        splashWaterTransform = targetTransform;

        // Animate
        while (time < duration)
		{
			transform.position = Vector3.Lerp(startPos, targetTransform.position, time / duration);
			time += Time.deltaTime;
			yield return null;
		}

		// Set parent and finish
		transform.SetParent(targetTransform);
		transform.localPosition = Vector3.zero;
		if(bob)
			targetTransform.position += Vector3.down * .1f;

		// The texture follows the progress at landing: 1 gives blue, 2 green, and 3 or more
		// orange.
		if (interactionProgress == 1)
		{
			fishRenderer.material.mainTexture = blueTexture;
		}
		else if(interactionProgress == 2)
		{
			fishRenderer.material.mainTexture = greenTexture;
		}
		else if (interactionProgress > 2)
		{
			fishRenderer.material.mainTexture = orangeTexture;
		}

	}


	IEnumerator FadeTransitionAndResetQueue(float delay)
	{
		yield return new WaitForSeconds(delay);
		Color whiteTransparent = Color.white;
		whiteTransparent.a = 0f;
		CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);
		yield return new WaitForSeconds(.5f);
		Bear.Instance.interactable = true;
		FollowBear();
		bowlAnimator.SetTrigger("StartFollow");
		CameraBehaviour.Instance.ResetCamera(0f);
		CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);
		yield return new WaitForSeconds(.5f);
		MusicManager.Instance.AddClipToMusic(loopMusicClipName, this);


		// We need to disable the water colliders once the activity is over separately.
		for (int i = 0; i < waterColliders.Length; i++)
		{
			waterColliders[i].enabled = false;
		}

	}


	public override void FollowBear()
    {
        base.FollowBear();
        bowlTransform.SetParent(null);
		// The bowl starts following from the target x on the x axis.
		bowlTransform.position = followScript.targetXPosition * Vector3.right;

	}

    void BearApproached()
    {
		Debug.Log("BearApproached()");
        Bear.Instance.interactable = false;
        CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, camRefTransform.eulerAngles, 2f, StartColoringActivity);

		for (int i = 0; i < waterColliders.Length; i++)
		{
			waterColliders[i].enabled = true;
		}

	}

    public override void StartColoringActivity()
	{
		Debug.Log("StartColoringActivity");
		state = State.Interacting;
	}


	public void Splash()
	{
		Debug.Log("Splashing!!!!!");
		StartCoroutine(splashInstance.SplashAtTransform(splashWaterTransform));
        // Splashes at the last jump target; a splash in the bowl water also disturbs the bowl
        // surface.
        if (splashWaterTransform == waterInBowlTransform)
        {
            bowlAnimator.SetTrigger("SurfDisturb");
        }
	}
}
