/*
 * Runs a dog that the bear washes clean of mud and that then trails the bear. A tap while Idle
 * sends the bear to the dog, and the camera override then calls StartColoringActivity to switch to
 * Interacting. While Interacting, taps and drags raise cleaningProgress, which Update writes into
 * the material's _DisolveT, while suds and a scrubbing sound follow the finger. Past 0.9 a fade
 * coroutine re-enables bear input and calls FollowBear, after which Update walks the dog toward
 * its follow target.
 */
using System.Collections;
using UnityEngine;

public class Dog : Animal
{
	public Transform headTransform;
	public Transform approachingTransform;
	public Transform camRefTransform;
    public Renderer renderer;

    public int sudsEmission = 120;
    public Transform sudsTransform;
    public Transform mudTransform;
    public Transform earsTransform;
	public AudioSource aSource;

	ParticleSystem sudsParticles;
	int animatorSpeedIntValue;
	/// <summary>
	/// Washing progress, starting at 0. It is kept in step with rubbingDistanceTravelled by
	/// progress = distance / (4 × Screen.height) and is clamped to 0..1 only when written to the
	/// shader.
	/// </summary>
	float cleaningProgress;
	BoxCollider boxCollider;
	Vector2 prevInputPos;
	float rubbingDistanceTravelled;
	Transform bearTransform;
	bool isWalking;
	/// <summary>
	/// Set when the finishing fade starts, so OnPointerDrag starts it only once.
	/// </summary>
	private bool fading;
	/// <summary>
	/// Emission module handle; setting its properties changes the suds particle system, so toggling
	/// this field controls the suds.
	/// </summary>
	ParticleSystem.EmissionModule em;
	IEnumerator scratchingCoroutine;


	public override void Start()
	{
		base.Start();

		animatorSpeedIntValue = Animator.StringToHash("speed");

		// Both loops test state before each pass, so if the dog starts in neither Locked nor
		// Interacting they end at once, and nothing shown restarts them.
		StartCoroutine(BarkOccasionally());
		StartCoroutine(PlayOccasionally());

		boxCollider = GetComponent<BoxCollider>();

        // "Reset" the disolve shader
        renderer.sharedMaterial.SetFloat("_DisolveT", cleaningProgress);

        sudsParticles = sudsTransform.GetComponent<ParticleSystem>();
        em = sudsParticles.emission;

		// Unparent the mud from the dog
		mudTransform.SetParent(null);
	}
	void Update()
	{
		// The clamp matters because taps add 0.1 without a cap and can push progress past 1.
		if (state == State.Interacting)
		{
            // Animate (disolve) the mud
            renderer.sharedMaterial.SetFloat("_DisolveT", Mathf.Clamp(cleaningProgress, 0f, 1f));
		}
		else if (state == State.Following)
		{
			// Follow logic with hysteresis: walking starts only when the target is more than 0.5
			// units away on the bear's side, and it continues until the target or the bear passes
			// to the other side. Example: target 2 units right and bear to the right, so the dog
			// walks right at the bear's speed.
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
					if (xVelDesired.x > .5f) // Bear is on the same side, by a margin, walk to the right
					{
						transform.position += Bear.walkingSpeed * Time.deltaTime * Vector3.right;
						isWalking = true;
						transform.eulerAngles = Vector3.up * 90f;
					}
					else if (xVelDesired.x < -.5f) // Bear is on the same side, by a margin, walk to the left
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

			Vector3 earScale = earsTransform.localScale;
			// Facing −90° reads back as 270°, so a left-facing dog gets mirrored ears and a dog
			// facing 90° does not.
			earScale.x = transform.eulerAngles.y < 180f ? 1f : -1f;
			earsTransform.localScale = earScale;
			
			
		}
	}

    public override void FullColor()
    {
        base.FullColor();
        renderer.sharedMaterial.SetFloat("_DisolveT", 1f);
    }

    public override void OnPointerDown(InputManager.MyTouch touch)
    {
        base.OnPointerDown(touch);
		Debug.Log("OnPointerDown(" + touch.position + ")");

        if (state == State.Idle && Bear.Instance.interactable)
        {
            LookingManager.Instance.Reset();
            LookingManager.Instance.mainObjectOfInterest = headTransform;
            Bear.Instance.ApproachAnimal(approachingTransform, BearApproached);
        }

        if (state == State.Interacting)
        {
			em.enabled = true;

			// rubbingDistanceTravelled is rebuilt with the inverse of OnPointerDrag's formula, so
			// drags continue from the tapped value. Example: Screen.height 1000 and progress 0.3 →
			// 0.4 and 1600 pixels.
			cleaningProgress += .1f;
			rubbingDistanceTravelled = Screen.height * cleaningProgress * 4f;
			
			StartCoroutine(ScratchingCoroutine());

		}

		// Stored so the first drag measures movement from the tap point.
		prevInputPos = touch.position;
		
	}

	/// <summary>
	/// Fades the volume up to 1 over 0.3 s and holds it while progress rises more than 0.04 per
	/// half-second check. It then fades to 0 over 0.3 s and stops. Every loop also checks the ID,
	/// so a newer call ends this one at its next check. Example: a gain of 0.05 in a check means
	/// another wait, and 0.03 starts the fade-out.
	/// </summary>
	IEnumerator ScratchingCoroutine()
	{
		scratchingCoroutineID++;
		int internalID = scratchingCoroutineID;
		
		float prevCleaningProgress = cleaningProgress;
		float time = 0;
		float timeToFadeIn = .3f;

		float startVolume = aSource.volume;

		if (!aSource.isPlaying)
			aSource.Play();

		while (time < timeToFadeIn && scratchingCoroutineID == internalID)
		{
			time += Time.deltaTime;
			aSource.volume = Mathf.Lerp(startVolume, 1f, time / timeToFadeIn);
			yield return null;
		}

		Debug.Log("cleaningProgress - prevCleaningProgress = " + (cleaningProgress - prevCleaningProgress));
		while (cleaningProgress - prevCleaningProgress > .04f && scratchingCoroutineID == internalID)
		{
			prevCleaningProgress = cleaningProgress;
			yield return new WaitForSeconds(.5f);
			Debug.Log("cleaningProgress - prevCleaningProgress = " + (cleaningProgress - prevCleaningProgress));
		}

		time = 0;
		while (time < timeToFadeIn && scratchingCoroutineID == internalID)
		{
			time += Time.deltaTime;
			aSource.volume = Mathf.Lerp(1f, 0f, time / timeToFadeIn);
			yield return null;
		}

		// Only the newest coroutine may stop the source, so an old fade-out cannot cut off a new
		// tap's sound.
		if (scratchingCoroutineID == internalID)
			aSource.Stop();

	}

	int scratchingCoroutineID;

	/// <summary>
	/// Waits delay, then fades to white over 0.5 s. While the screen is white it re-enables bear
	/// input, follows and resets the camera, then fades back and adds the loop music half a second
	/// later.
	/// </summary>
	IEnumerator FadeTransitionAndResetQueue(float delay)
    {
        fading = true;
        yield return new WaitForSeconds(delay);
        Color whiteTransparent = Color.white;
		whiteTransparent.a = 0f;
        CameraBehaviour.Instance.Fade(whiteTransparent,  Color.white, 0.5f);
        yield return new WaitForSeconds(.5f);
        Bear.Instance.interactable = true;
        FollowBear();
        CameraBehaviour.Instance.ResetCamera(0f);
        CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);
        yield return new WaitForSeconds(.5f);
        MusicManager.Instance.AddClipToMusic(loopMusicClipName, this);
    }

    public override void FollowBear()
    {
        base.FollowBear();
		// Update's Following branch dereferences bearTransform, and this is where Dog assigns it.
		bearTransform = Bear.Instance.transform;
	}

    void BearApproached()
    {
        Debug.Log("BearApproached()");
        Bear.Instance.interactable = false;
        CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, Vector3.zero, 2f, StartColoringActivity);
    }

    public override void StartColoringActivity()
	{
		base.StartColoringActivity();
		Debug.Log("StartColoringActivity");
		state = State.Interacting;
	}

	IEnumerator BarkOccasionally()
	{
		while (state == State.Locked || state == State.Interacting)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
				animator.SetTrigger("Bark"); // Bark
			// An integer Random.Range(0,4) gives 0–3, so one wait in four is a quick 0.4 s rebark
			// and the rest last 4–8 s.
			yield return new WaitForSeconds(Random.Range(0, 4) == 0 ? .4f : Random.Range(4f, 8f));

		}
	}

	IEnumerator PlayOccasionally()
	{
		while (state == State.Locked || state == State.Interacting)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
				animator.SetTrigger("Play");
			yield return new WaitForSeconds(Random.Range(4f, 8f));

		}
	}

	bool IsPointInRect(Vector2 p, Rect rect)
	{
		if (p.x >= rect.min.x && p.y >= rect.min.y && p.x <= rect.max.x && p.y <= rect.max.y)
			return true;
		else
			return false;
	}

	public override void OnPointerDrag(InputManager.MyTouch touch)
	{
		base.OnPointerDrag(touch);

		if (state != State.Interacting)
			return;

		// The dog's screen area is approximated by the rectangle between the projected world min
		// and max corners of its collider.
		Vector3 screenMin = Camera.main.WorldToScreenPoint(boxCollider.bounds.min);
		Vector3 screenMax = Camera.main.WorldToScreenPoint(boxCollider.bounds.max);
		Rect boxColliderRect = new Rect(screenMin.x, screenMin.y, screenMax.x - screenMin.x, screenMax.y - screenMin.y);
		// Movement outside the rectangle is not counted, but prevInputPos still advances below.
		if (IsPointInRect(touch.position, boxColliderRect))
		{
			rubbingDistanceTravelled += (touch.position - prevInputPos).magnitude;
		}
		// Example: Screen.height 1000 means 4000 pixels of rubbing reach 1.0, and the finish
		// triggers past 3600.
		cleaningProgress = rubbingDistanceTravelled / (Screen.height * 4f);

        if (!fading && cleaningProgress > 0.9f)
        {
            cleaningProgress = 1f;
            StartCoroutine(FadeTransitionAndResetQueue(1f));
        }

		// Suds sit on the collider surface when the ray hits it within 100 units, and otherwise on
		// the ray at the camera-to-dog distance.
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (boxCollider.Raycast(ray, out hit, 100.0F))
		{
			sudsTransform.position = hit.point;
			em.rate = sudsEmission;
		}
		else
		{
			sudsTransform.position = ray.GetPoint((Camera.main.transform.position - transform.position).magnitude);
			em.rate = sudsEmission;
		}

		prevInputPos = touch.position;
	}

	public override void OnPointerUp(InputManager.MyTouch touch)
	{
		base.OnPointerUp(touch);

		em.enabled = false;
		em.rate = 0;
		
	}



	public override void DoOnTapAction()
	{
		if(customAudioClip == null)
			MusicManager.Instance.PlayClip(tapClipName);
		else
			MusicManager.Instance.PlayClip(customAudioClip);

		// A new Play or Bark is triggered only from Idle and only if the next state is not already
		// one of them, with even odds.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			if (!animator.GetNextAnimatorStateInfo(0).IsName("Bark"))// make sure we are not interupting bark.
			{
				if (!animator.GetNextAnimatorStateInfo(0).IsName("Play"))// make sure we are not interupting play.
				{
					if (Random.Range(0, 2) == 0)
						animator.SetTrigger("Play");
					else
						animator.SetTrigger("Bark"); // Bark
				}
			}
		}

		ShowNote(1f);
	}
}
