/*
 * Shows tutorial hints: an animated hand that taps, or taps and holds, over a follower picked at
 * random and not a bird, repeating until the matching flag says the player has learned that
 * gesture. Start loads three flags from PlayerPrefs. Setting a flag to true saves it and hides
 * every hint graphic through CancelAllHints; the two gesture setters also stop stored coroutines.
 * CheckForOneShotTapHint repeats a tap hint. CheckForRecordingHint first waits for the tap flag,
 * then runs a popup demonstration, then repeats a hold hint. Every hint coroutine drives the same
 * handIcon, circle, timerCircle and micGroup, so hints that overlap write to the same graphics.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HintManager : MonoBehaviour 
{
	public Image handIcon;
	public Sprite handUpSprite;
	public Sprite handDownSprite;
	public Image circle;
	public Image timerCircle;
	public CanvasGroup micGroup;
	public RectTransform micRect;
	public GameObject recordingHintPopup;
	public GameObject recordingTapAndHoldFeedbackGO;
	public Image recordingTapAndHoldRadialImage;
	public RectTransform endMicStateRectTransform;

	public Button[] recordHintPopupButtons;

	/// <summary>
	/// Set in Awake, so it refers to the last HintManager awakened and can't be used before that.
	/// </summary>
	public static HintManager Instance;
	bool animalTapFiguredOut;
	bool oneShotTappingFiguredOut;
	bool recordingFiguredOut;

	/// <summary>
	/// Only a change from false to true saves the key and hides hints. Setting false changes just
	/// the field and leaves the saved key as it is. Unlike the other two setters, this one stops no
	/// coroutine.
	/// </summary>
	public bool AnimalTapFiguredOut 
	{
		get { return animalTapFiguredOut; }
		set 
		{
			if(value != animalTapFiguredOut)
			{
				animalTapFiguredOut = value;
				if(value)
				{
					PlayerPrefs.SetInt("AnimalTapFiguredOut", 1);
					CancelAllHints();
				}
			}
		}
	}

	public bool OneShotTappingFiguredOut 
	{
		get { return oneShotTappingFiguredOut; }
		set 
		{
			if(value != oneShotTappingFiguredOut)
			{
				oneShotTappingFiguredOut = value;
				if(value)
				{
					PlayerPrefs.SetInt("OneShotTappingFiguredOut", 1);
					// Only the most recently stored loop and tap animation are stopped, because
					// each start overwrites these fields.
					if(checkForOneShotTapHintCoroutine != null) StopCoroutine(checkForOneShotTapHintCoroutine);
					if(tapHintCoroutine != null) StopCoroutine(tapHintCoroutine);
					CancelAllHints();
				}
			}
		}
	}

	public bool RecordingFiguredOut 
	{
		get { return recordingFiguredOut; }
		set 
		{
			if(value != recordingFiguredOut)
			{
				recordingFiguredOut = value;
				if(value)
				{
					// The analytics event goes out only while the saved key is still 0, so it is
					// sent once per saved state.
					if(PlayerPrefs.GetInt("RecordingFiguredOut", 0) == 0)
					{
						STAnalyticsEvent.Send("RecordingFiguredOut");
					}
					PlayerPrefs.SetInt("RecordingFiguredOut", 1);
					// The recording loop in CheckForRecordingHintCoroutine isn't stored; it ends
					// on its own at its next check of the flag.
					if(checkForOneShotTapHintCoroutine != null) StopCoroutine(checkForOneShotTapHintCoroutine);
					if(recordHintCoroutine != null) StopCoroutine(recordHintCoroutine);
					CancelAllHints();
				}
			}
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// Fields are written directly rather than through the setters, so loading causes no saves,
		// analytics or hint cancelling. A missing key reads as 0, meaning not learned.
		animalTapFiguredOut = PlayerPrefs.GetInt("AnimalTapFiguredOut", 0) == 1;
		oneShotTappingFiguredOut = PlayerPrefs.GetInt("OneShotTappingFiguredOut", 0) == 1;
		recordingFiguredOut = PlayerPrefs.GetInt("RecordingFiguredOut", 0) == 1;
	}

	IEnumerator checkForOneShotTapHintCoroutine;
	public void CheckForOneShotTapHint()
	{
		// Each call replaces the stored reference, so only the latest loop can be stopped by
		// OneShotTappingFiguredOut.
		checkForOneShotTapHintCoroutine = CheckForOneShotTapHintCoroutine();
		StartCoroutine(checkForOneShotTapHintCoroutine);
	}

	/// <summary>
	/// The first hint comes after 5 s, then one every 10 s. Each TapHintCoroutine takes about 1 +
	/// 0.5 + 0.15 + 0.5 + 1 = 3.15 s, so at normal frame times one tap hint ends before the next
	/// begins.
	/// </summary>
	IEnumerator CheckForOneShotTapHintCoroutine()
	{
		yield return new WaitForSeconds(5f);
		while(!oneShotTappingFiguredOut)
		{
			Vector3 pos = GetFirstNonBirdAnimalWorldPos();
			DoTapHint(pos);
			yield return new WaitForSeconds(10f);
		}
	}

	IEnumerator checkForRecordingHintCoroutine;

	/// <summary>
	/// Running coroutines are not stopped here. A hint that later calls SetActive(true) shows its
	/// graphic again.
	/// </summary>
	public void CancelAllHints()
	{
		handIcon.gameObject.SetActive(false);
		circle.gameObject.SetActive(false);
		timerCircle.gameObject.SetActive(false);
		micGroup.gameObject.SetActive(false);
	}

	public void CheckForRecordingHint()
	{
		StartCoroutine(CheckForRecordingHintCoroutine());
	}

	/// <summary>
	/// Checks the tap flag once per second, waits 3 s more, then picks one follower index. That
	/// index is used both for the popup and for every later hint.
	/// </summary>
	IEnumerator CheckForRecordingHintCoroutine()
	{
		while(!oneShotTappingFiguredOut)
		{
			yield return new WaitForSeconds(1f);
		}

		yield return new WaitForSeconds(3f);
		int firstNonBirdFollowerIndex = GetFirstNonBirdFollowerIndex();

		if(!recordingFiguredOut)
		{
			popupWithRecordingHintCoroutine = PopupWithRecordingHintCoroutine(firstNonBirdFollowerIndex);
			StartCoroutine(popupWithRecordingHintCoroutine);
			// PopupWithRecordingHintCoroutine never ends by itself, so this waits until something
			// else hides the popup.
			while(recordingHintPopup.activeInHierarchy)
			{
				yield return new WaitForSeconds(1f);
			}
		}
		while(!recordingFiguredOut)
		{
			// The follower's position is read again on each pass, so every hint lands where that
			// follower is now.
			DoRecordingHint(Follower.allFollowers[firstNonBirdFollowerIndex].transform.position);
			yield return new WaitForSeconds(10f);
		}
	}

	IEnumerator popupWithRecordingHintCoroutine;
	RectTransform popupHintIconRect;
	/// <summary>
	/// Loops a demonstration forever. The hand rises 75 units onto the follower's hint icon and
	/// presses, which shrinks the icon to 0.95 and drops it 5 units. The radial fills over 1.2 s,
	/// then the hand releases. The big mic glides to endMicStateRectTransform and takes on its
	/// scale, and the popup buttons become usable. Finally the mic fades out over 2 s.
	/// StopPopupCoroutine is the way to end it and undo its changes.
	/// </summary>
	IEnumerator PopupWithRecordingHintCoroutine(int firstNonBirdFollowerIndex)
	{
		recordingHintPopup.SetActive(true);
		// The buttons stay unusable until the first demonstration reaches the release.
		for(int i = 0; i < recordHintPopupButtons.Length; i++)
		{
			recordHintPopupButtons[i].interactable = false;
		}
		GameObject hintIconGO = Follower.allFollowers[firstNonBirdFollowerIndex].hintIconGO;
		hintIconGO.SetActive(true);
		RectTransform hintIconRect = hintIconGO.GetComponent<RectTransform>();
		// Kept so that StopPopupCoroutine can undo the press offset if the loop is stopped
		// mid-press.
		popupHintIconRect = hintIconRect;
		RectTransform bigMicRect = recordingTapAndHoldFeedbackGO.GetComponent<RectTransform>();
		Image bigMicImage = recordingTapAndHoldFeedbackGO.GetComponent<Image>();
		recordingTapAndHoldRadialImage.rectTransform.localScale = Vector3.one * 0.95f;
		bigMicImage.color = Color.white;

		while(true)
		{
			yield return new WaitForSeconds(0.5f);

			// The target is recomputed every cycle, so the hand follows the icon if it has moved.
			Vector2 handTargetPos = UIMenu.Instance.GetCanvasPos(hintIconRect);
			Vector2 handStartPos = handTargetPos + Vector2.down * 75f;
			Color handStartColor = new Color(1f, 1f, 1f, 0f);

			float time = 0f;
			float duration = 1f;
			handIcon.gameObject.SetActive(true);
			handIcon.sprite = handUpSprite;
			hintIconRect.localScale = Vector3.one;
			while(time < duration)
			{
				time += Time.deltaTime;
				if(time > duration) time = duration;
				handIcon.rectTransform.anchoredPosition = Tween.QuadOut(time, handStartPos, handTargetPos - handStartPos, duration);
				// The factor 1.5 makes the hand fully opaque at two thirds of the duration, for
				// example at 0.67 s of 1 s. Color.Lerp clamps anything beyond that.
				handIcon.color = Color.Lerp(handStartColor, Color.white, 1.5f * time / duration);
				yield return null;
			}

			yield return new WaitForSeconds(0.3f);
			handIcon.sprite = handDownSprite;

			hintIconRect.localScale = Vector3.one * 0.95f;
			// The press offset is reversed at the release below. If the loop stops between the
			// two, StopPopupCoroutine reverses it instead, detecting that case by a scale other
			// than one.
			hintIconRect.anchoredPosition += Vector2.up * -5f;

			bigMicRect.localScale = Vector3.one;
			recordingTapAndHoldFeedbackGO.SetActive(true);
			// The mic is placed 20 units below the hand's target.
			bigMicRect.anchoredPosition = handTargetPos - Vector2.up * 20f;
			time = 0f;
			duration = 1.2f;
			recordingTapAndHoldRadialImage.gameObject.SetActive(true);
			recordingTapAndHoldRadialImage.color = Color.white;
			bigMicImage.color = Color.white;
			while(time < duration)
			{
				time += Time.deltaTime;
				recordingTapAndHoldRadialImage.fillAmount = time / duration;
				yield return null;
			}

			handIcon.sprite = handUpSprite;

			hintIconRect.localScale = Vector3.one;
			hintIconRect.anchoredPosition += Vector2.up * 5f;

			time = 0f;
			duration = 0.5f;

			Vector2 startPos = bigMicRect.anchoredPosition;
			Vector2 targetPos = UIMenu.Instance.GetCanvasPos(endMicStateRectTransform);
			while(time < duration)
			{
				time += Time.deltaTime;
				if(time > duration) time = duration;
				bigMicRect.anchoredPosition = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
				// The scale eases from one to the end transform's own localScale, so the mic
				// matches the end state's size when it arrives.
				bigMicRect.localScale = Tween.QuadInOut(time, Vector3.one, endMicStateRectTransform.localScale - Vector3.one, duration);
				handIcon.color = Color.Lerp(Color.white, handStartColor, time / duration);
				yield return null;
			}

			for(int i = 0; i < recordHintPopupButtons.Length; i++)
			{
				recordHintPopupButtons[i].interactable = true;
			}

			yield return new WaitForSeconds(1f);

			time = 0f;
			duration = 2f;
			while(time < duration)
			{
				time += Time.deltaTime;
				// Fades over 2 s to transparent white; the object is then hidden.
				bigMicImage.color = Color.Lerp(Color.white, handStartColor, time / duration);
				recordingTapAndHoldRadialImage.color = Color.Lerp(Color.white, handStartColor, time / duration);
				yield return null;
			}
			recordingTapAndHoldFeedbackGO.SetActive(false);

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Returns the feedback, radial and hint icon objects to their default scale, colour, place and
	/// visibility, since stopping mid-loop can leave them faded, pressed or shrunk.
	/// </summary>
	public void StopPopupCoroutine()
	{
		if(popupWithRecordingHintCoroutine != null)
		{
			StopCoroutine(popupWithRecordingHintCoroutine);
			// A scale other than one means the loop stopped between press and release, so the
			// 5-unit drop is still applied.
			if(popupHintIconRect.localScale != Vector3.one)
				popupHintIconRect.anchoredPosition += Vector2.up * 5f;
			popupHintIconRect.localScale = Vector3.one;
			recordingTapAndHoldFeedbackGO.GetComponent<RectTransform>().localScale = Vector3.one;
			recordingTapAndHoldRadialImage.gameObject.SetActive(true);
			recordingTapAndHoldFeedbackGO.GetComponent<Image>().color = Color.white;
			recordingTapAndHoldFeedbackGO.SetActive(false);
			handIcon.gameObject.SetActive(false);
			handIcon.sprite = handUpSprite;

			recordingTapAndHoldFeedbackGO.GetComponent<AnimateIn>().enabled = true;
			recordingTapAndHoldRadialImage.color = Color.white;
			recordingTapAndHoldRadialImage.rectTransform.localScale = Vector3.one;
		}
	}

	IEnumerator tapHintCoroutine;
	public void DoTapHint(Vector3 worldPos)
	{
		// The world point is projected once, so the hint stays where the target was when it
		// started. DoTapHintOnMovingObject projects every frame instead. Both methods overwrite
		// tapHintCoroutine, so only the latest one can be stopped.
		tapHintCoroutine = TapHintCoroutine(UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos)));
		StartCoroutine(tapHintCoroutine);
	}

	public void DoTapHintOnMovingObject(Vector3 worldPos)
	{
		tapHintCoroutine = MovingObjectTapHintCoroutine(worldPos);
		StartCoroutine(tapHintCoroutine);
	}

	IEnumerator recordHintCoroutine;
	public void DoRecordingHint(Vector3 worldPos)
	{
		recordHintCoroutine = RecordHintCoroutine(UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos)));
		StartCoroutine(recordHintCoroutine);
	}

	/// <summary>
	/// Hand rises 75 units and fades in over 1 s, waits 0.5 s and presses. The timer circle, 9
	/// units above, fills over about 1 s. On release the hand fades, the mic rises from +9 to +30
	/// in 0.3 s, and the timer shrinks to zero in 0.5 s. After 3 s the mic group fades over 1 s.
	/// That is about 7 s in all, inside the 10 s gap used by CheckForRecordingHintCoroutine.
	/// </summary>
	IEnumerator RecordHintCoroutine(Vector2 canvasPos)
	{
		handIcon.gameObject.SetActive(true);
		handIcon.sprite = handUpSprite;
		StartCoroutine(FadeGraphic(handIcon, new Color(1f, 1f, 1f, 0f), Color.white, 1f));
		yield return StartCoroutine(AnimateRectPos(handIcon.rectTransform, canvasPos - Vector2.up * 75f, canvasPos, 1f));

		yield return new WaitForSeconds(0.5f);
		handIcon.sprite = handDownSprite;

		timerCircle.gameObject.SetActive(true);
		timerCircle.rectTransform.localScale = Vector3.one;
		timerCircle.rectTransform.anchoredPosition = canvasPos + Vector2.up * 9f;

		float time = 0f;
		float duration = 1;

		while(time < duration)
		{
			time += Time.deltaTime;
			// Assigning time directly only works because duration is 1; any other duration would
			// need time / duration.
			timerCircle.fillAmount = time;
			yield return null;
		}

		handIcon.sprite = handUpSprite;
		StartCoroutine(FadeGraphic(handIcon, Color.white, new Color(1f, 1f, 1f, 0f), 1f));
		micGroup.gameObject.SetActive(true);
		micGroup.alpha = 1;

		micRect.anchoredPosition = canvasPos + Vector2.up * 9f;

		StartCoroutine(AnimateRectPos(micRect, canvasPos + Vector2.up * 9f, canvasPos + Vector2.up * 30f, 0.3f));
		StartCoroutine(AnimateRectScale(timerCircle.rectTransform, Vector3.one, Vector3.zero, 0.5f));

		yield return new WaitForSeconds(0.5f);
		timerCircle.gameObject.SetActive(false);

		yield return new WaitForSeconds(3);

		yield return StartCoroutine(FadeGroup(micGroup, 1f, 0f, 1f));

		handIcon.gameObject.SetActive(false);
		micGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same approach as RecordHintCoroutine, but the press shows a circle growing from 0.75 to 1.2
	/// while it fades out over 1 s. The hand lifts after 0.15 s and fades out 0.5 s later.
	/// </summary>
	IEnumerator TapHintCoroutine(Vector2 canvasPos)
	{
		handIcon.gameObject.SetActive(true);
		handIcon.sprite = handUpSprite;
		StartCoroutine(FadeGraphic(handIcon, new Color(1f, 1f, 1f, 0f), Color.white, 1f));
		yield return StartCoroutine(AnimateRectPos(handIcon.rectTransform, canvasPos - Vector2.up * 75f, canvasPos, 1f));

		yield return new WaitForSeconds(0.5f);
		handIcon.sprite = handDownSprite;

		circle.gameObject.SetActive(true);
		circle.rectTransform.anchoredPosition = canvasPos;

		StartCoroutine(AnimateRectScale(circle.rectTransform, Vector3.one * 0.75f, Vector3.one * 1.2f, 1f));
		StartCoroutine(FadeGraphic(circle, Color.white, new Color(1f, 1f, 1f, 0f), 1f));

		yield return new WaitForSeconds(0.15f);
		handIcon.sprite = handUpSprite;
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(FadeGraphic(handIcon, Color.white, new Color(1f, 1f, 1f, 0f), 1f));

		handIcon.gameObject.SetActive(false);
		circle.gameObject.SetActive(false);
	}

	/// <summary>
	/// worldPos is projected again every frame, so the hand and circle stay on that fixed world
	/// point while the camera moves. The hand starts 75 units left of and below the target, because
	/// both axes are offset.
	/// </summary>
	IEnumerator MovingObjectTapHintCoroutine(Vector3 worldPos)
	{
		Debug.Log("TapHintCoroutine()");

		handIcon.gameObject.SetActive(true);
		handIcon.sprite = handUpSprite;
		StartCoroutine(FadeGraphic(handIcon, new Color(1f, 1f, 1f, 0f), Color.white, 1f));
		Vector2 startCanvasPos = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos)) - Vector2.one * 75f;

		float t = 0f;
		float d = 1f;

		while(t < d)
		{
			t += Time.deltaTime;
			Vector2 targetCanvasPos = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos));
			handIcon.rectTransform.anchoredPosition = Tween.Linear(t, startCanvasPos, targetCanvasPos - startCanvasPos, d);
			yield return null;
		}

		t = 0f;
		while(t < 0.5f)
		{
			t += Time.deltaTime;
			handIcon.rectTransform.anchoredPosition = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos));
			yield return null;
		}

		handIcon.sprite = handDownSprite;

		circle.gameObject.SetActive(true);
		circle.rectTransform.anchoredPosition = handIcon.rectTransform.anchoredPosition;

		StartCoroutine(AnimateRectScale(circle.rectTransform, Vector3.one * 0.75f, Vector3.one * 1.2f, 1f));
		StartCoroutine(FadeGraphic(circle, Color.white, new Color(1f, 1f, 1f, 0f), 1f));

		t = 0f;
		while(t < 0.15f)
		{
			t += Time.deltaTime;
			handIcon.rectTransform.anchoredPosition = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos));
			circle.rectTransform.anchoredPosition = handIcon.rectTransform.anchoredPosition;
			yield return null;
		}

		handIcon.sprite = handUpSprite;
		t = 0f;
		while(t < 0.67f)
		{
			t += Time.deltaTime;
			handIcon.rectTransform.anchoredPosition = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos));
			circle.rectTransform.anchoredPosition = handIcon.rectTransform.anchoredPosition;
			yield return null;
		}

		StartCoroutine(FadeGraphic(handIcon, Color.white, new Color(1f, 1f, 1f, 0f), 1f));

		t = 0f;
		while(t < 1f)
		{
			t += Time.deltaTime;
			handIcon.rectTransform.anchoredPosition = UIMenu.Instance.ScreenPosToCanvasPos(Camera.main.WorldToScreenPoint(worldPos));
			circle.rectTransform.anchoredPosition = handIcon.rectTransform.anchoredPosition;
			yield return null;
		}

		handIcon.gameObject.SetActive(false);
		circle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Color.Lerp clamps its factor, so the last frame lands exactly on toColor even if time
	/// overshoots. A zero duration skips the loop and leaves the colour unchanged.
	/// </summary>
	IEnumerator FadeGraphic(Graphic targetGraphic, Color fromColor, Color toColor, float duration)
	{
		float time = 0f;
		while(time < duration)
		{
			time += Time.deltaTime;
			targetGraphic.color = Color.Lerp(fromColor, toColor, time / duration);
			yield return null;
		}
	}

	/// <summary>
	/// Mathf.Lerp also clamps, so the final alpha is exactly toAlpha.
	/// </summary>
	IEnumerator FadeGroup(CanvasGroup targetGroup, float fromAlpha, float toAlpha, float duration)
	{
		float time = 0f;
		while(time < duration)
		{
			time += Time.deltaTime;
			targetGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, time / duration);
			yield return null;
		}
	}

	/// <summary>
	/// Time is clamped to duration, so the last frame lands exactly on toPos.
	/// </summary>
	IEnumerator AnimateRectPos(RectTransform targetRect, Vector2 fromPos, Vector2 toPos, float duration)
	{
		float time = 0f;
		while(time < duration)
		{
			time += Time.deltaTime;
			if(time > duration) time = duration;
			targetRect.anchoredPosition = Tween.QuadInOut(time, fromPos, toPos - fromPos, duration);
			yield return null;
		}
	}

	IEnumerator AnimateRectScale(RectTransform targetRect, Vector3 fromScale, Vector3 toScale, float duration)
	{
		float time = 0f;
		while(time < duration)
		{
			time += Time.deltaTime;
			if(time > duration) time = duration;
			targetRect.localScale = Tween.QuadOut(time, fromScale, toScale - fromScale, duration);
			yield return null;
		}
	}

	/// <summary>
	/// Picks at random, not in list order, and re-rolls while the pick is a bird, checking at most
	/// Count - 1 picks. The last re-roll isn't checked: with 3 followers, a third pick is returned
	/// even if it is a bird. Returns the centre of that follower's collider bounds.
	/// </summary>
	Vector3 GetFirstNonBirdAnimalWorldPos()
	{
		int rnd = Random.Range(0, Follower.allFollowers.Count);
		for(int i = 1; i < Follower.allFollowers.Count; i++)
		{
			if(Follower.allFollowers[rnd].GetComponent<Bird>() == null) 
			{
				break;
			}
			else
			{
				rnd = Random.Range(0, Follower.allFollowers.Count);
			}
		}

		Collider collider = Follower.allFollowers[rnd].gameObject.GetComponent<Collider>();
		return collider.bounds.center;
	}

	/// <summary>
	/// Same random selection as GetFirstNonBirdAnimalWorldPos, returning the follower itself.
	/// </summary>
	Follower GetFirstNonBirdFollower()
	{
		int rnd = Random.Range(0, Follower.allFollowers.Count);
		for(int i = 1; i < Follower.allFollowers.Count; i++)
		{
			if(Follower.allFollowers[rnd].GetComponent<Bird>() == null) 
			{
				break;
			}
			else
			{
				rnd = Random.Range(0, Follower.allFollowers.Count);
			}
		}
		return Follower.allFollowers[rnd];
	}

	/// <summary>
	/// Same random selection, returning the index. CheckForRecordingHintCoroutine keeps this index
	/// for all of its hints.
	/// </summary>
	int GetFirstNonBirdFollowerIndex()
	{
		int rnd = Random.Range(0, Follower.allFollowers.Count);
		for(int i = 1; i < Follower.allFollowers.Count; i++)
		{
			if(Follower.allFollowers[rnd].GetComponent<Bird>() == null) 
			{
				break;
			}
			else
			{
				rnd = Random.Range(0, Follower.allFollowers.Count);
			}
		}
		return rnd;
	}

	/// <summary>
	/// Clears only the tap and recording keys, not the in-memory flags, and not
	/// AnimalTapFiguredOut. The flags are read only in Start, so the reset takes effect the next
	/// time Start runs.
	/// </summary>
	public void ResetHints()
	{
		PlayerPrefs.SetInt("OneShotTappingFiguredOut", 0);
		PlayerPrefs.SetInt("RecordingFiguredOut", 0);
	}
}
