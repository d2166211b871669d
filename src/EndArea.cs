/*
 * Runs the level ending when the bear enters this trigger with at least one follower. It locks
 * bear input, fades through white to a fixed camera and party music, and runs each follower's end
 * sequence. Locked animals join unless everything is unlocked. It then reports every animal's
 * engagement to analytics. A separate star burst helper keeps emission on for 2 s after its last
 * call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndArea : MonoBehaviour
{
	public Transform camRefTransform;

    public Animal[] allAnimals;
	public ParticleSystem starParticles;

	public static EndArea Instance;
	int doStarsParticlesCoroutineID;

	void Start()
	{
		Instance = this;
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
		// GetComponent yields null on colliders without a Bear, so only the bear itself matches.
		if (otherCollider.gameObject.GetComponent<Bear>() == Bear.Instance)
		{
			if (Follower.allFollowers.Count > 0)
            {
                Debug.Log("Baer entered end area!!");
                Bear.Instance.interactable = false;
                StartCoroutine(EndAreaSequence());

				if (!HintManager.Instance.OneShotTappingFiguredOut)
					HintManager.Instance.CheckForOneShotTapHint();
				if (!HintManager.Instance.RecordingFiguredOut)
					HintManager.Instance.CheckForRecordingHint();

			}
		}
	}

    IEnumerator EndAreaSequence()
    {
        Color whiteTransparent = Color.white;
        whiteTransparent.a = 0f;
        CameraBehaviour.Instance.Fade(whiteTransparent, Color.white, 0.5f);
        yield return new WaitForSeconds(.5f);
        // The camera jump happens while the screen is fully white.
        CameraBehaviour.Instance.OverrideCamera(camRefTransform.position, camRefTransform.eulerAngles, 0f, null);
        MusicManager.Instance.FadeToPartyLoop();
        CameraBehaviour.Instance.Fade(Color.white, whiteTransparent, 1f);

		for (int i = 0; i < Follower.allFollowers.Count; i++)
        {
            Animal animal = Follower.allFollowers[i].gameObject.GetComponentInChildren<Animal>();
            
            if (animal != null)
            {
                animal.EndAreaSequnce();
            }
            else
            {
                Debug.LogError(Follower.allFollowers[i].gameObject.name + " desn't have a Animal component");
            }
        }

        IAPManager iapManager = ((IAPManager)FindObjectOfType(typeof(IAPManager)));

        if (iapManager != null && !IAPManager.isUnlockedAll)
        {
            for (int i = 0; i < iapManager.lockedAnimals.Count; i++)
            {
                iapManager.lockedAnimals[i].EndAreaSequnce();
            }
        }

        Bear.Instance.LevelEndMode();


        STAnalyticsEvent newEvent;
        newEvent = new STAnalyticsEvent("End area entered");
        for (int i = 0; i < allAnimals.Length; i++)
        {
            // An animal is reported true when its state is anything but Idle.
            newEvent.Add(allAnimals[i].name, !(allAnimals[i].state == Animal.State.Idle));
            Debug.Log(allAnimals[i].name + ": " + !(allAnimals[i].state == Animal.State.Idle));
        }
        newEvent.Send();
    }

    public void DoStarsParticles()
	{
		StartCoroutine(DoStarsParticlesCoroutine());
	}

	IEnumerator DoStarsParticlesCoroutine()
	{
		// Repeated calls extend the burst, because only the newest coroutine turns emission off.
		// Example: calls at 0 s and 1.5 s keep the stars on until 3.5 s.
		doStarsParticlesCoroutineID++;
		int internalID = doStarsParticlesCoroutineID;

		starParticles.EnableEmission(true);
		yield return new WaitForSeconds(2);

		if (doStarsParticlesCoroutineID == internalID)
			starParticles.EnableEmission(false);

	}

}
