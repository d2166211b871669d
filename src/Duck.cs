/*
 * Runs a duck that walks after the bear like Dog does, and a reveal activity. Approach and camera
 * override lead to StartColoringActivity, which swaps the main collider for the per-part reveal
 * colliders. Clicks report part indices to ClickedToRevealColor for animation and sound, and
 * ColorPartRevealed counts distinct indices. When every reveal collider's part has been counted,
 * the fade coroutine calls FollowBear, which swaps the colliders back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Duck : Animal
{
	public Collider mainCollider;
	public Collider[] revealColliders;
	public Transform approachTransform;
	public Transform camRefTransform;

	int colorPartsRevealed;
	int animatorSpeedIntValue;
	Transform bearTransform;
	bool isWalking;
    /// <summary>
    /// Indices that have already sounded; only the first two distinct indices play a clip.
    /// </summary>
    List<int> revealSoundHelper = new List<int>();
    /// <summary>
    /// Indices already counted, so a repeated report does not advance colorPartsRevealed.
    /// </summary>
    List<int> revealColorpartHelper = new List<int>();
    
	public override void Start()
	{
		base.Start();
		animatorSpeedIntValue = Animator.StringToHash("speed");
	}
	void Update()
	{
		if (state == State.Following)
		{

			Vector3 xVelDesired = new Vector3(followScript.targetXPosition - transform.position.x, 0, 0);
			Vector3 xToBear = new Vector3(bearTransform.position.x - transform.position.x, 0, 0);
			if (isWalking)
			{
				if (xToBear.x * xVelDesired.x > 0) // Bear is on the same side
				{
					transform.position += Bear.walkingSpeed * Time.deltaTime * Mathf.Sign(xToBear.x) * Vector3.right;
				}
				else // Bear has crossed threshold, change direction
				{
					isWalking = false;
				}
			}
			else
			{
				if (xToBear.x * xVelDesired.x > 0) // Bear is on the same side
				{
					// Walking starts at a 0.25 offset here, half the Dog's margin; the rest of the
					// follow logic matches.
					if (xVelDesired.x > .25f) // Bear is on the same side, by a margin, walk to the right
					{
						transform.position += Bear.walkingSpeed * Time.deltaTime * Vector3.right;
						isWalking = true;
						transform.eulerAngles = Vector3.up * 90f;
					}
					else if (xVelDesired.x < -.25f) // Bear is on the same side, by a margin, walk to the left
					{
						transform.position += Bear.walkingSpeed * Time.deltaTime * Vector3.left;
						isWalking = true;
						transform.eulerAngles = Vector3.up * -90f;
					}
				}
			}

			if (isWalking)
				animator.SetFloat(animatorSpeedIntValue, 10f);
			else
				animator.SetFloat(animatorSpeedIntValue, 0f);

		}
	}

	public override void OnPointerDown(InputManager.MyTouch touch)
	{
		base.OnPointerDown(touch);

		if (state == State.Idle && Bear.Instance.interactable)
		{
			LookingManager.Instance.Reset();
			LookingManager.Instance.mainObjectOfInterest = gameObject.transform;
			
			Bear.Instance.ApproachAnimal(approachTransform, BearApproached);
		}
	}

	void BearApproached()
	{
		Debug.Log("BearApproached()");
		animator.SetBool("InteractionMode", true);
		Bear.Instance.interactable = false;
		CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, Vector3.zero, 2f, StartColoringActivity);
	}

	public override void StartColoringActivity()
	{
		Debug.Log("StartColoringActivity");
		state = State.Interacting;
		mainCollider.enabled = false;
		for (int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = true;
		}
	}

	public void ColorPartRevealed(int i)
	{

        if (revealColorpartHelper.Contains(i)) return;

        revealColorpartHelper.Add(i);

		colorPartsRevealed++;
		// Example: with three reveal colliders, the third distinct index starts the finish.
		if (colorPartsRevealed >= revealColliders.Length)
		{
			Debug.Log("Bird Color Revealing Finished!");
			StartCoroutine(FadeTransitionAndResetQueue());
		}
	}

	public void ClickedToRevealColor(int i)
	{
        // The trigger fires on every click, duplicates included; only the sound is deduplicated.
        animator.SetTrigger("Interacted");

        if (revealSoundHelper.Contains(i)) return;

        if (revealSoundHelper.Count == 0)
        {
            MusicManager.Instance.PlayClip("bb_duck_colour_01");
        }
        if (revealSoundHelper.Count == 1)
        {
            MusicManager.Instance.PlayClip("bb_duck_colour_02");
        }

        revealSoundHelper.Add(i);

    }

    IEnumerator FadeTransitionAndResetQueue()
    {
        // Ends the interaction animation and waits 1 s before fading. Particles are hidden while
        // the screen is white.
        animator.SetTrigger("InteractionEnd");
        yield return new WaitForSeconds(1f);
        Color whiteTransparent = Color.white;
        whiteTransparent.a = 0f;
        CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);
        yield return new WaitForSeconds(.5f);
        Bear.Instance.interactable = true;
        FollowBear();
		ParticleBurst.HideAllParticles();
		CameraBehaviour.Instance.ResetCamera(0f);
        CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);
        yield return new WaitForSeconds(.5f);
        MusicManager.Instance.AddClipToMusic(loopMusicClipName, this);
    }
    public override void FollowBear()
    {
        base.FollowBear();
		bearTransform = Bear.Instance.transform;

		mainCollider.enabled = true;
		for (int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = false;
		}

	}

}
