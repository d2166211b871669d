/*
 * A horse the bear walks up to when tapped. The camera then moves in and the horse's reveal
 * colliders turn on for a colouring activity. The first three distinct parts tapped play voice
 * clips in order. Once enough distinct parts report revealed, a white fade covers a reset: the
 * horse follows the bear again and its music loop is added. While following, Update steps the
 * horse along x at the bear's walking speed toward its follow target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Horse : Animal 
{
	public Collider mainCollider;
	public Collider[] revealColliders;
	public Transform headTransform;
	public Transform camRefTransform;
	/// <summary>
	/// Counts distinct part indices. It is compared with revealColliders.Length, so one index per
	/// reveal collider is expected.
	/// </summary>
	int colorPartsRevealed;
	
	List<int> revealSoundHelper = new List<int>();
	List<int> revealColorpartHelper = new List<int>();
	
	Transform bearTransform;
	
	bool isWalking;
	int animatorSpeedIntValue;
	
	#region Events
	public override void Start()
	{
		base.Start();
		
		// Cached hash for the float parameter "speed" that Update sets.
		animatorSpeedIntValue = Animator.StringToHash("speed");
	}
	
	public override void OnPointerDown(InputManager.MyTouch touch)
	{
		base.OnPointerDown(touch);
		Debug.Log("OnPointerDown(" + touch.position + ")");
		// Taps act only while the horse is idle and the bear is interactable. BearApproached is
		// called back once the bear reaches headTransform.
		if(state == State.Idle)
		{
			if (Bear.Instance.interactable) 
			{
				LookingManager.Instance.Reset();
				LookingManager.Instance.mainObjectOfInterest = headTransform;

				// This animal can start interacting
				Bear.Instance.ApproachAnimal(headTransform, BearApproached);
			}
		}
	}

	public override void FullColor()
	{
		base.FullColor();

		Component[] reveals = GetComponentsInChildren(typeof(TapToRevealColor));
		if (reveals != null)
		{
			foreach (TapToRevealColor reveal in reveals)
				reveal.RevealAllInstantly();
		}
	}
	#endregion
	
	// Make setup to start the interaction
	void BearApproached()
	{
		Debug.Log("BearApproached()");
		// Animate to idle
		animator.SetTrigger("ToIdle");
		// Bear cannot move
		Bear.Instance.interactable = false;

		// The camera moves over 2 s and then calls StartColoringActivity, so the activity starts
		// only after the camera arrives.
		CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, Vector3.zero, 2f, StartColoringActivity);
	}
	
	public override void StartColoringActivity()
	{
        base.StartColoringActivity();

		Debug.Log("StartColoringActivity");
		// Change animal state
		state = State.Interacting;
		// Movement is now disabled
		mainCollider.enabled = false;
		// Enable reventing color
		for(int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = true;
		}
	}
	
	public void TappedOnColorRevealPart(int i)
	{
		// The number of distinct indices seen so far chooses the clip. Tapping parts 4, 4, 2 plays
		// clip 01, nothing, then clip 02. From the fourth distinct part on, no clip plays.
		if (!revealSoundHelper.Contains(i))
		{
			if (revealSoundHelper.Count == 0)
			{
				// bb_horse_colour_01   
				// en-GB_MatthewVoice_neutral_bb_horse_colour_01
				MusicManager.Instance.PlayClip("bb_horse_colour_01");
			}
			if (revealSoundHelper.Count == 1)
			{
				// bb_horse_colour_02
				// en-GB_HannahVoice_neutral_bb_horse_colour_02
				MusicManager.Instance.PlayClip("bb_horse_colour_02");
			}
			if (revealSoundHelper.Count == 2)
			{
				// bb_horse_colour_03
				// en-GB_MatthewVoice_neutral_bb_horse_colour_03
				MusicManager.Instance.PlayClip("bb_horse_colour_03");
			}
			
			revealSoundHelper.Add(i);
		}
	}
	
	public void ColorPartRevealed(int i)
	{
		// Duplicates return early, so colorPartsRevealed counts distinct parts. With 5 reveal
		// colliders, the fifth distinct index starts the transition.
		if (revealColorpartHelper.Contains(i))
			return;
		
		revealColorpartHelper.Add(i);
		
		colorPartsRevealed++;
		
		if (colorPartsRevealed >= revealColliders.Length)
		{
			Debug.Log("Bird Color Revealing Finished!");
			
			StartCoroutine(FadeTransitionAndResetQueue());
		}
	}
	
	/// <summary>
	/// Waits 1 s, then fades to white over 0.5 s. While the screen is white, the bear becomes
	/// interactable, the horse follows, particles hide and the camera resets instantly. The fade
	/// back takes 1 s, and music is added halfway through it.
	/// </summary>
	System.Collections.IEnumerator FadeTransitionAndResetQueue()
	{
		yield return new WaitForSeconds(1f);
		
		Color whiteTransparent = new Color(1f, 1f, 1f, 0f);
		
		CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		Bear.Instance.interactable = true;
		FollowBear();
		ParticleBurst.HideAllParticles();

		CameraBehaviour.Instance.ResetCamera(0f);
		CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);
		
		yield return new WaitForSeconds(0.5f);
        MusicManager.Instance.AddClipToMusic(loopMusicClipName, this);
	}
	
	public override void FollowBear()
	{
		base.FollowBear();
		
		// Update reads bearTransform, so State.Following has to be reached through this method.
		bearTransform = Bear.Instance.transform;
		
		// Reverses StartColoringActivity: the body collider takes taps again and the reveal
		// colliders are turned off.
		mainCollider.enabled = true;

		for(int i = 0; i < revealColliders.Length; i++)
		{
			revealColliders[i].enabled = false;
		}
	}
	
	void Update()
	{
		if (state == State.Following)
		{
			// Calculate walking
			Vector3 targetDelta = new Vector3(followScript.targetXPosition - transform.position.x, 0f, 0f);
			Vector3 bearDelta = new Vector3(bearTransform.position.x - transform.position.x, 0f, 0f);
			
			if (isWalking)
			{
				// If the bear is not forcing bear to go opposite direction
				if (bearDelta.x * targetDelta.x > 0)
				{
					Vector3 pos = transform.position;
					pos.x += Mathf.Sign(bearDelta.x) * Bear.walkingSpeed * Time.deltaTime;
					transform.position = pos;
				}
				else
				{
					isWalking = false;
				}
			}
			else
			{
				// If the bear is not forcing bear to go opposite direction
				if (bearDelta.x * targetDelta.x > 0)
				{
					// The 0.6 dead zone means a target 0.5 away leaves the horse idle. Once
					// walking, it keeps going until it reaches or passes the target. Yaw 90 faces
					// +x and -90 faces -x.
					if (targetDelta.x > 0.6f)
					{
						Vector3 pos = transform.position;
						pos.x += Bear.walkingSpeed * Time.deltaTime;
						transform.position = pos;

						isWalking = true;

						transform.eulerAngles = Vector3.up * 90f;
					}
					else if (targetDelta.x < -0.6f)
					{
						Vector3 pos = transform.position;
						pos.x -= Bear.walkingSpeed * Time.deltaTime;
						transform.position = pos;
						
						isWalking = true;
						
						transform.eulerAngles = Vector3.up * -90f;
					}
				}
			}
			
			if (isWalking)
			{
				// The speed parameter is set to 10 while walking and 0 otherwise, every frame
				// while following.
				animator.SetFloat(animatorSpeedIntValue, 10f);
			}
			else
			{
				animator.SetFloat(animatorSpeedIntValue, 0f);
			}
		}
	}
}
