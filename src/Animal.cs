/*
 * Gives each tappable creature its behaviour: tap sounds and notes, lock and unlock material
 * swaps, a walk into the end area, and confetti bursts. A static registry of every started Animal
 * lets one creature hide or show the Follower figures and reset the particle rate on all animals.
 * Timed coroutines each capture an incrementing ID when they start. Starting the same coroutine
 * again raises that ID, so an older run sees the mismatch and stops or skips its last step. Taps
 * act only in the Following and EndArea states; Locked sends taps to the purchase manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Animal : MonoBehaviour, IInteractable
{
	public enum State
	{
		Idle,
		Interacting,
		Following,
		DND,
		EndArea,
        Locked
	}
	
	/// <summary>
	/// The new modifier hides the inherited Object.name, so code reading name through an Animal
	/// reference gets this field instead.
	/// </summary>
	public new string name;
	
	public string tapClipName;
	public string loopMusicClipName;
	
	public Transform endSeqRefTransform;
	public Animator animator;
	public State state;
	
	public AudioClip customAudioClip;
	
	public Follower followScript;
	
	public GameObject notePrefab;
	public Material noteMaterial;
	public Transform noteParentTransform;
	public Transform noteParentTransformEndArea;

    public ParticleSystem particleSystem;
	
	/// <summary>
	/// Shared by ShowNote and its coroutine; only the most recent note timer may trigger the note's
	/// exit.
	/// </summary>
	int destroyNoteWhenFinishedSoundID;
    int particleBurstCoroutineID;

	/// <summary>
	/// Countdown for the confetti emission rate, set on every animal by SetAllActiveParticlesRate
	/// and lowered by ParticleBurstCoroutine.
	/// </summary>
	[HideInInspector]
    public int internalRate;
    /// <summary>
    /// True while a burst coroutine is running; SetAllActiveParticlesRate counts these flags.
    /// </summary>
    [HideInInspector]
    public bool spawningConfettis;
	
	//Materials management
	public Renderer[] renderers;

    public Material[] unlockedMaterials;
    public Material[] lockedMaterials;
    /// <summary>
    /// Static registry of every started animal. Start adds an animal only when it is not already in
    /// the list, so a repeated Start adds no duplicate.
    /// </summary>
    public static List<Animal> allAnimals = new List<Animal>();
    
    /// <summary>
    /// A clip assigned in the inspector takes priority; a saved recording is loaded only when none
    /// is set.
    /// </summary>
    public virtual void Start()
    {
        if (!allAnimals.Contains(this))
        {
            allAnimals.Add(this);
        }

        if (animator == null){
            animator = GetComponent<Animator>();
        }
        if (customAudioClip == null){
            StartCoroutine(LoadCustomOnTapAudio());
        }
    }

    /// <summary>
    /// The renderer and material arrays may differ in length, so indexes are clamped to the last
    /// slot. With 3 renderers and 2 locked materials, renderer 2 gets lockedMaterials[1], and its
    /// current material overwrites unlockedMaterials[1].
    /// </summary>
    public virtual void SwapMaterialsToLocked()
    {
        // The array that stores current materials is resized to match lockedMaterials, so
        // SwapMaterialsToUnlocked later reads from the same clamped slots.
        unlockedMaterials = new Material[lockedMaterials.Length];
        
        for (int i = 0; i < renderers.Length; i++)
        {
            unlockedMaterials[Mathf.Min(i, unlockedMaterials.Length - 1)] = renderers[i].material;
            renderers[i].material = lockedMaterials[Mathf.Min(i, lockedMaterials.Length - 1)];
        }
    }

    public virtual void SwapMaterialsToUnlocked()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
			if (renderers[i] != null)
			{
				renderers[i].material = unlockedMaterials[Mathf.Min(i, unlockedMaterials.Length - 1)];
			}
        }
    }

   public virtual void FullColor()
    {}

    /// <summary>
    /// A follower whose z position is smaller than this animal's is treated as behind it and has
    /// its Hidable hidden. FollowBear shows these again.
    /// </summary>
    public virtual void StartColoringActivity()
    {
        for (int i = 0; i < Follower.allFollowers.Count; i++)
        {
            if (Follower.allFollowers[i].transform.position.z < transform.position.z)
            {
                Hidable hidable = Follower.allFollowers[i].gameObject.GetComponentInChildren<Hidable>();
                if (hidable != null)
                {
                    hidable.Hide();
                }
            }
        }
    }

    public virtual void EndAreaSequnce()
    {
        //if locked , just go to the end area and sit
        if (state == State.Locked)
        {
            AppearInEndEreaInLockedState();
            return;
        }

        StartCoroutine(WalkInEndArea());
    }

    public virtual void AppearInEndEreaInLockedState()
    {
        if (endSeqRefTransform != null)
        {
            transform.position = endSeqRefTransform.position;
            transform.rotation = endSeqRefTransform.rotation;
        }

        if (animator != null)
        {
            animator.SetTrigger("ToIdle");
        }
    }

    /// <summary>
    /// State is DND during the walk, so OnPointerUpAsButton ignores taps until the state becomes
    /// EndArea.
    /// </summary>
    IEnumerator WalkInEndArea()
    {
        state = State.DND;
        transform.position = endSeqRefTransform.position;
        transform.rotation = endSeqRefTransform.rotation;
        // The animal starts 1.5 to 3.5 units behind its end spot along its own back axis. It then
        // walks forward at the Bear's speed: with a distance of 3 and speed 1.5, the walk lasts 2
        // seconds.
        float dist = UnityEngine.Random.Range(1.5f, 3.5f);
        transform.Translate(Vector3.back * dist, Space.Self);

        Vector3 startPos =  transform.position;
        Vector3 targetPos = endSeqRefTransform.position;
        float duration = dist / Bear.walkingSpeed;
        float time = 0;

        animator.SetFloat("speed", 10);
        while (time < duration)
        {
            time += Time.deltaTime;
            transform.position = Vector3.Lerp(startPos, targetPos, time / duration);
            yield return null;
        }
        animator.SetFloat("speed", 0);

        state = State.EndArea;
    }


    public void ShowNote(float duration)
	{
		// This bump stops the timer of an earlier note from triggering this new note's exit.
		destroyNoteWhenFinishedSoundID++;
		
		if (noteGO != null)
			Destroy(noteGO);
		
		noteGO = Instantiate(notePrefab);
		if (state == State.EndArea && noteParentTransformEndArea != null)
		{
			noteGO.transform.localScale = noteParentTransformEndArea.localScale;
			noteGO.transform.SetParent(noteParentTransformEndArea);
		}
		else
			noteGO.transform.SetParent(noteParentTransform);
		noteGO.transform.localPosition = Vector3.zero;
		noteGO.transform.eulerAngles = Vector3.zero;
		noteGO.GetComponent<NoteParticle>().NoteMaterial = noteMaterial;
		
		StartCoroutine(DestroyNoteWhenFinishedSound(duration));
	}
	
	private GameObject noteGO;

	/// <summary>
	/// If another note starts within the duration, the ID no longer matches, and the newer timer
	/// handles the exit instead.
	/// </summary>
	IEnumerator DestroyNoteWhenFinishedSound(float duration)
	{
		destroyNoteWhenFinishedSoundID++;
		int internalID = destroyNoteWhenFinishedSoundID;
		
		yield return new WaitForSeconds(duration);
		
		if (internalID == destroyNoteWhenFinishedSoundID)
		{
			noteGO.GetComponent<NoteParticle>().TriggerOut();
		}
	}

	public virtual void OnPointerDown (InputManager.MyTouch touch) 
	{
        if (state == State.Locked)
        {
            IAPManager.Instance.TappedOnLockedContent();
            return;
        }

		if (state == State.EndArea)
        {
            if (!UIMenu.isTriggeringVoiceRecProcess)
                UIMenu.Instance.TriggerVoiceRecordProcess(touch, this);
        }
	}

	public virtual void OnPointerDrag (InputManager.MyTouch touch)
	{
	}


	public virtual void OnPointerUp (InputManager.MyTouch touch) 
	{
	}
	

	public virtual void OnPointerUpAsButton (InputManager.MyTouch touch) 
	{
		// Only short taps under 0.3 seconds count. Confetti is added only in the end area.
		if ((state == State.Following ) || state == State.EndArea)
		{
			if (touch.tapDuration < 0.3f)
			{
				DoOnTapAction();
				if (state == State.EndArea && touch.tapDuration < 0.3f)
				{
					DoParticles(2);
				}

                HintManager.Instance.OneShotTappingFiguredOut = true;
			}
		}
	}

	public virtual void DoOnTapAction()
	{
		if (customAudioClip == null)
		{
			MusicManager.Instance.PlayClip (tapClipName, 1f);
		}
		else
		{
			MusicManager.Instance.PlayClip (customAudioClip, 1f);
		}
		// The trigger is set only from the Idle state, and only when the animator is not already
		// moving to OneShot, so a fast second tap does not queue another one-shot.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") )
		{
			if (!animator.GetNextAnimatorStateInfo(0).IsName("OneShot"))
			{
				animator.SetTrigger ("OneShot");
			}
		}
		ShowNote(1f);
	}

	/// <summary>
	/// Looks for a recording named after tapClipName in persistentDataPath. A load error is logged
	/// and the named clip stays in use. Any loaded clip turns on the menu's delete button.
	/// </summary>
	IEnumerator LoadCustomOnTapAudio() 
	{
		string filePath = "file:///" + Application.persistentDataPath + "/"+tapClipName+".wav";
		
		WWW www = new WWW(filePath);
		yield return www;
		
		if (www.error != null)
		{
			Debug.Log("No custom "+tapClipName);
		}
		else
		{
        	customAudioClip = www.GetAudioClip(false, false);
		}

        if (customAudioClip != null)
            UIMenu.Instance.deleteAllCustomAudioButton.interactable = true;
	}

    /// <summary>
    /// After the file is deleted and the clip cleared, DoOnTapAction uses the named clip again.
    /// </summary>
    public void DeleteCustopOnTapAudio()
    {
        string filePath = Application.persistentDataPath + "/" + tapClipName + ".wav";
        if (System.IO.File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
        }
        customAudioClip = null;
    }

	public virtual void FollowBear()
	{
        Debug.Log("Following Bear Starts Here!");
		state = State.Following;
        if (followScript == null)
        {
            followScript = GetComponent<Follower>();
        }
		followScript.FollowBear();
		LookingManager.Instance.Reset ();
		for (int i = 0; i < Follower.allFollowers.Count; i++)
		{
			// Each follower snaps to its target x position and to z 0, which undoes the hiding
			// done by StartColoringActivity.
			Follower.allFollowers[i].transform.position = new Vector3(Follower.allFollowers[i].targetXPosition, Follower.allFollowers[i].transform.position.y, 0);
			Hidable hidable = Follower.allFollowers[i].gameObject.GetComponentInChildren<Hidable>();
			if (hidable != null)
			{
				hidable.Show();
			}
		}
	}

    public virtual void DoParticles(int rate)
    {
        SetAllActiveParticlesRate(rate);
        StartCoroutine(ParticleBurstCoroutine());
    }

    /// <summary>
    /// With a starting rate of 2, the emission goes 2, 1, 0 at two-second steps, and the loop ends
    /// when internalRate reaches -1. A newer burst on this animal takes over, and only the newest
    /// run clears spawningConfettis.
    /// </summary>
    IEnumerator ParticleBurstCoroutine()
    {
        particleBurstCoroutineID++;
        int internalID = particleBurstCoroutineID;
        spawningConfettis = true;

        while (internalRate > -1 && particleBurstCoroutineID == internalID)
        {
            particleSystem.SetEmissionRate(internalRate);
            internalRate--;
            yield return new WaitForSeconds(2);
        }

        if (particleBurstCoroutineID == internalID)
        {
            spawningConfettis = false;
        }
    }


    /// <summary>
    /// Every registered animal's countdown is reset to rate, which restarts their running bursts at
    /// full strength. The calling animal's new burst has not yet set its flag, so it counts only if
    /// an earlier burst is still running. Nine or more animals spawning at once trigger the
    /// end-area stars.
    /// </summary>
    public static void SetAllActiveParticlesRate(int rate)
    {
        int spawningCount = 0;
        for (int i = 0; i < allAnimals.Count; i++)
        {
            allAnimals[i].internalRate = rate;
            if (allAnimals[i].spawningConfettis)
            {
                spawningCount++;
            }
        }
        if (spawningCount >= 9)
        {
            EndArea.Instance.DoStarsParticles();
        }
    }
}
