/*
 * Controls the player's bear, a single Animal kept in Instance. It walks along NavMesh paths by
 * moving its own transform corner by corner, with an optional callback when it arrives. It reads
 * press, rub and lift gestures into animator parameters, head and eye behaviour, and rub audio.
 * Each coroutine follows the ID-token pattern from Animal, so a new walk, touch, fade or tap
 * cancels the older one. LevelEndMode cancels walking and fixes the bear in its end pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bear : Animal
{
    public bool interactable = true;
    public Transform headGimbal;
    public ShadowDynamic mainShadow;
    public static float Spacing = 1.25f;
    
    private NavMeshAgent navAgent;
    public static Bear Instance;
    public delegate void BearReachedTargetDelegate();


	public bool playRubAudio;

    int evaluateRubAndLiftID;
    bool isLifted;
	AudioSource aSource;

	/// <summary>
	/// Static so Animal.WalkInEndArea can use it. Start overwrites it with the NavMeshAgent's
	/// speed.
	/// </summary>
	public static float walkingSpeed = 1.5f;

    void Awake()
    {
        Instance = this;
    }

	public override void Start()
	{
        base.Start();
        navAgent = GetComponent<NavMeshAgent>();
        aSource = GetComponent<AudioSource>();
		walkingSpeed = navAgent.speed;
	}

    int navigateToPointID;
    /// <summary>
    /// Any rub reaction stops first. A walk that a later WalkToPoint or LevelEndMode cancels never
    /// calls its delegate.
    /// </summary>
    public void WalkToPoint(Vector3 targetPoint, float stoppingDistance = 1, bool showCursor = true, BearReachedTargetDelegate bearReachedTargetDelegate = null)
    {
        EndRubState();
        StartCoroutine(NavigateToPoint(targetPoint, stoppingDistance, showCursor, bearReachedTargetDelegate));
    }

    IEnumerator NavigateToPoint(Vector3 targetPoint, float stoppingDistance = 1, bool showCursor = true, BearReachedTargetDelegate bearReachedTargetDelegate = null)
    {
        navigateToPointID++;
        int internalID = navigateToPointID;

        // The agent only plans the path. The transform is moved by hand along the corners, with
        // baseOffset added to the height.
        NavMeshPath path = new NavMeshPath();
        navAgent.CalculatePath(targetPoint, path);
        if (showCursor && path.corners.Length > 0)
           Cursor.Instance.SetPosition(path.corners[path.corners.Length-1]);
        float remainingDist = Mathf.Infinity;
        float smoothDampVelocity = 0;
        for (int i = 1; i < path.corners.Length && navigateToPointID == internalID; i++)
        {
            Debug.DrawLine(path.corners[i-1],path.corners[i], Color.white, 3);
            transform.position = path.corners[i-1] + Vector3.up * navAgent.baseOffset;
            // LookAt finds the yaw that faces the next corner. The old yaw is then restored, so
            // SmoothDampAngle turns toward the new yaw over about 0.2 seconds instead of snapping.
            Vector3 targetEulerAngles = Vector3.zero;
            Vector3 bucketAngles = new Vector3(0, transform.eulerAngles.y, 0);
            transform.LookAt(path.corners[i]);
            targetEulerAngles.y = transform.eulerAngles.y;
            transform.eulerAngles = bucketAngles;

            float time = 0;
            // Segment time is its length divided by speed: 3 units at 1.5 takes 2 seconds.
            float duration = (path.corners[i] - path.corners[i-1]).magnitude / walkingSpeed;
            while (time < duration && remainingDist > stoppingDistance * stoppingDistance && navigateToPointID == internalID)
            {
                transform.position = Vector3.Lerp(path.corners[i-1], path.corners[i], time / duration) + Vector3.up * navAgent.baseOffset;
                transform.eulerAngles = new Vector3(0, Mathf.SmoothDampAngle(transform.eulerAngles.y, targetEulerAngles.y, ref smoothDampVelocity, 0.2f), 0);
                // Distance is checked only on the last segment, squared, against the squared
                // stopping distance. With a stopping distance of 0, the loop runs until the
                // segment's time is used up.
                if (i == path.corners.Length - 1)
                {
                    remainingDist = (transform.position - path.corners[i]).sqrMagnitude;
                }
                animator.SetFloat("speed", walkingSpeed);
                time+=Time.deltaTime;
                yield return null;
            }
        }
        if (navigateToPointID == internalID)
        {
           animator.SetFloat("speed", 0);
            if (bearReachedTargetDelegate != null)
            {
                bearReachedTargetDelegate();
            }
        }
    }

    Transform targetAnimalTransform;
    BearReachedTargetDelegate bearApproachedAnimalCallback;
    

    /// <summary>
    /// The approach has two stages: first a point 2.5 units in front of the target with the cursor
    /// shown, then a point 2 units in front without the cursor. The caller's callback runs only
    /// after the second stage.
    /// </summary>
    public void ApproachAnimal(Transform targetTransform, BearReachedTargetDelegate bearApproachedAnimal)
    {
        bearApproachedAnimalCallback = bearApproachedAnimal;
        targetAnimalTransform = targetTransform;
        WalkToPoint(targetAnimalTransform.position + targetAnimalTransform.forward * 2.5f, 0, true, new BearReachedTargetDelegate(FinishApproachingAnimal));
        interactable = false;
    }
    void FinishApproachingAnimal()
    {
        interactable = false;
        WalkToPoint(targetAnimalTransform.position + targetAnimalTransform.forward * 2, 0, false, bearApproachedAnimalCallback);
    }

    bool rubbing;
    /// <summary>
    /// Rub and lift evaluation starts on every press, after the base checks for the Locked and
    /// EndArea states.
    /// </summary>
    public override void OnPointerDown(InputManager.MyTouch touch)
    {
        base.OnPointerDown(touch);
        StartCoroutine(EvaluateRubAndLift(touch));
    }


    IEnumerator EvaluateRubAndLift(InputManager.MyTouch touch)
    {
        evaluateRubAndLiftID++;
        int internalID = evaluateRubAndLiftID;

        float screenHeight = Screen.height;

		float t = 0;
		float speed = 0;
        Vector2 prevPos = touch.position;
        float rubSpeed = 0;
        float rubIntensity = 0;
		float rubX = 0;

        float liftProgress = 0;

        while (touch.phase != TouchPhase.Ended && 
               touch.phase != TouchPhase.Canceled && 
               evaluateRubAndLiftID == internalID)
        {
            // A finger that has moved up more than 5% of the screen height counts as lifting, and
            // rubbing is ignored.
            isLifted = touch.position.y > touch.initPos.y + screenHeight * 0.05f;

            liftProgress = GetLiftProgress(touch);
            animator.SetFloat("liftProgress", liftProgress);
            if (liftProgress > 0.01f)
            {
                Vector2 liftDir = GetLiftDirection(touch);
                animator.SetFloat("liftXDirection", liftDir.x);
                animator.SetFloat("liftYDirection", liftDir.y);
            }
            
            // A second tap within 0.3 seconds of the touch start sets the intensity to full at
            // once.
            if (touch.tapCount > 1 && Time.time - touch.initTime < 0.3f)
            {
                rubIntensity = 1;
            }
            // Rub speed is sampled about every 0.05 seconds, in screen heights per second. Moving
            // 20 pixels on a 1000-pixel screen in 0.05 seconds gives 0.4. Subtracting 0.05 keeps
            // the leftover time for the next sample.
            if (t > 0.05f)
            {
                if (isLifted)
                {
                    rubSpeed = 0;
                }
                else
                {
                    Vector2 dir = touch.position - prevPos;
                    float deltaDistNormalizedToScreenHeight = dir.magnitude / screenHeight;
					rubSpeed = deltaDistNormalizedToScreenHeight / t ;					
                }
                prevPos = touch.position;
                t-= 0.05f;
            }
            
			// Intensity rises by 0.1 per frame while rubbing fast and falls by 0.025 per frame
			// otherwise, so it rises four times faster than it falls.
			if (rubSpeed > 0.25f)
			{
                rubIntensity += 0.1f;
            }
            else
            {
                rubIntensity -= 0.025f;
            }
            
            rubIntensity = Mathf.Clamp(rubIntensity, 0, 1);
			animator.SetFloat ("rubIntensity", rubIntensity);
			
			// A yaw under 180 degrees gives -1 and any other yaw gives 1, which sets the rub side
			// and the head tilt direction.
			Vector3 normalizedCharacterEulers = transform.eulerAngles;			
			if (normalizedCharacterEulers.y < 180)
            {
				rubX = -1; 
            }
			else 
            {
				rubX = 1;
            }


			animator.SetFloat ("rubX", rubX);

            if (rubIntensity > 0.5f)
            {
				LookingManager.Instance.SmoothTiltHead(rubX * 40);
				LookingManager.Instance.lookingAroundMinFrequency = 1;
				LookingManager.Instance.lookingAroundMaxFrequency = 2;
                LookingManager.Instance.CloseEyes();
				// The rubbing flag makes sure a fade starts only when the state changes, not on
				// every frame.
				if (playRubAudio && !rubbing)
                {
					StartCoroutine(FadeRubAudio(1));
                }
            }
            else
            {
				LookingManager.Instance.SmoothTiltHead(0);
				LookingManager.Instance.lookingAroundMinFrequency = 2;
				LookingManager.Instance.lookingAroundMaxFrequency = 4;
                LookingManager.Instance.OpenEyes();
				if (playRubAudio && rubbing)
				{
					StartCoroutine(FadeRubAudio(0));
				}
            }
            



            t += Time.deltaTime;		
			yield return null;
		}
        // After release, the lift eases back down. The rub state ends after 0.3 seconds unless a
        // new touch has started by then.
        isLifted = false;
        StartCoroutine(InterpolateLiftProgress(liftProgress));
        yield return new WaitForSeconds(0.3f);
        if (evaluateRubAndLiftID == internalID)
        {
            EndRubState();
        }
    }

    void EndRubState()
    {
        LookingManager.Instance.SmoothTiltHead(0);
        LookingManager.Instance.lookingAroundMinFrequency = 2;
        LookingManager.Instance.lookingAroundMaxFrequency = 4;
        LookingManager.Instance.OpenEyes();
		animator.SetFloat ("rubIntensity", 0);
		if (playRubAudio && rubbing)
		{
			StartCoroutine(FadeRubAudio(0));
		}
    }

    int fadeRubAudioID;
	/// <summary>
	/// The fade lasts as many seconds as the change in volume, so going from 0.2 to 1 takes 0.8
	/// seconds. The rubbing flag is set at once, before the fade runs.
	/// </summary>
	IEnumerator FadeRubAudio(float targetVolume)
	{
        Debug.Log("FadeRubAudio(" + targetVolume + ")");
		fadeRubAudioID++;
        int internalID = fadeRubAudioID;
		rubbing = targetVolume > 0;
        if (rubbing && !aSource.isPlaying)
        {
            aSource.Play();
        }
		float startVolume = aSource.volume;
		float duration = Mathf.Abs(aSource.volume - targetVolume);
		float time = 0;
		while (time < duration && fadeRubAudioID == internalID)
		{
            time+=Time.deltaTime;
            aSource.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
			yield return null;
		}
        // Sound stops only when the last fade was a fade-out and no newer fade took over.
        if (!rubbing && fadeRubAudioID == internalID)
        {
            aSource.Stop();
        }
	}

    float GetLiftProgress(InputManager.MyTouch touch)
    {
        // Progress is 0 up to 5% of the screen height and reaches 1 at 12.5%. On a 1000-pixel
        // screen, 87.5 pixels up gives (87.5 - 50) / 75 = 0.5.
        float diff = (touch.position.y - touch.initPos.y - Screen.height * 0.05f);
        return Mathf.Clamp(diff / (Screen.height * 0.075f), 0f, 1f);
    }

    Vector2 GetLiftDirection(InputManager.MyTouch touch)
    {
        
        // The horizontal drag is measured against 20% of the screen height and clamped to ±1.
        // Since sin(yaw + 90) equals cos(yaw), this scales a unit vector for the bear's yaw: at
        // yaw 0, a 100-pixel drag on a 1000-pixel screen gives (0.5, 0).
        float diff = (touch.position.x - touch.initPos.x) / (Screen.height * 0.2f);
        float clamped = Mathf.Clamp(diff, -1f, 1f);

        return new Vector2(Mathf.Sin((transform.eulerAngles.y + 90) * Mathf.Deg2Rad),Mathf.Sin(transform.eulerAngles.y * Mathf.Deg2Rad)) * clamped;
    }

    int interpolateLiftProgressID;
    IEnumerator InterpolateLiftProgress(float liftProgress)
    {
        interpolateLiftProgressID++;
        int internalID = interpolateLiftProgressID;
        while (liftProgress > 0 && interpolateLiftProgressID == internalID)
        {
            animator.SetFloat("liftProgress", liftProgress);
            // Falls by 6 per second, so a full lift of 1 drops to 0 in about 0.17 seconds.
            liftProgress-= Time.deltaTime * 6;
            yield return null;
        }
        if (interpolateLiftProgressID == internalID)
        {
            animator.SetFloat("liftProgress", 0);
        }
    }
	
	
    public void LevelEndMode()
    {
        // Raising the walk ID stops any walk in progress and drops its callback.
        navigateToPointID++;
        transform.position = endSeqRefTransform.position;
        transform.eulerAngles = endSeqRefTransform.eulerAngles;
        state = State.EndArea;
        animator.SetBool("isInEndArea", true);
        animator.SetFloat("speed", 0);
        interactable = false;
        LookingManager.Instance.Reset();
        mainShadow.refTransform = headGimbal;
        transform.localScale = Vector3.one * 1.3f;
    }

    public override void DoOnTapAction()
    {
        if (customAudioClip == null)
        {
            MusicManager.Instance.PlayClip(tapClipName, 1f);
        }
        else
        {
            MusicManager.Instance.PlayClip(customAudioClip, 1f);
        }
        // Checks the current state on layer 1 but the next state on layer 0. After the shared tap
        // behaviour, it also starts a look sequence.
        if (animator.GetCurrentAnimatorStateInfo(1).IsName("Idle"))
        {
            if (!animator.GetNextAnimatorStateInfo(0).IsName("OneShot"))
            {
                animator.SetTrigger("OneShot");
            }
        }
        ShowNote(1f);

        StartCoroutine(OneShotCoroutine());
    }

    int oneShotCoroutineID;
    /// <summary>
    /// The bear looks 8 units above its current look point for 1.5 seconds, then at a random
    /// follower for 3 seconds, then resets. A newer tap skips both later steps of this run.
    /// </summary>
    IEnumerator OneShotCoroutine()
    {
        oneShotCoroutineID++;
        int internalID = oneShotCoroutineID;
        LookingManager.Instance.PointOfInterest = LookingManager.Instance.lookingAtPoint + Vector3.up * 8;
        yield return new WaitForSeconds(1.5f);
        if (oneShotCoroutineID == internalID)
        {
            LookingManager.Instance.PointOfInterest = Follower.allFollowers[UnityEngine.Random.Range(0, Follower.allFollowers.Count)].transform.position;
        }
        yield return new WaitForSeconds(3);
        
        if (oneShotCoroutineID == internalID)
        {
            LookingManager.Instance.Reset();
        }
    }
}
