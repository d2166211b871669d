/*
 * Shows a panel that is passed by swiping in a randomly chosen direction. Start finds the parent
 * camera, rolls a direction, announces it with an "instructionRolled" message and scales the panel
 * in. Update watches touches. A two-finger start launches trackSwipeGesture, whose deltas go
 * through evaluateGesture and end in either a "gatePassed" message or a wobble. A single tap
 * wobbles the panel, or closes the gate if it lands outside the panel, as Escape does. The
 * counters trackingSwipeGestureID and wobbleID tie each touch and each wobble to the gesture or
 * animation that is current.
 */
using UnityEngine;
using System;
using System.Collections;
using GateInstructionType = SwipeGate.GateInstructionType;

[Serializable]
public class ParentGateGeneric : MonoBehaviour
{
	private Camera cam;
	
	public RectTransform panelRectTransform;
	
	private GateInstructionType instructionType;
	
	[NonSerialized]
	public static int lastRoll;
	
	private float lastTrackingTime;
	
	/// <summary>
	/// Bumped at the start of each swipe or mouse gesture. Update compares it with touchID so that
	/// a finger which went down before a swipe started is not later read as a tap.
	/// </summary>
	private int trackingSwipeGestureID;
	
	private int touchID;
	
	private bool fingerStartedOverPanel;
	
	/// <summary>
	/// Bumped by each wobbleDialogue run; an older run sees the change and stops without touching
	/// the panel again.
	/// </summary>
	private int wobbleID;
	
	public virtual void Start()
	{
		cam = (Camera)GetComponentInParent(typeof(Camera));
		rollInstruction();
		StartCoroutine(animateIn());
	}
	
	public virtual void rollInstruction()
	{
		// Rerolls until the value differs from lastRoll. Because lastRoll starts at 0, the first
		// roll of a session is never 0 (Left).
		int instructionRoll = lastRoll;
		while (instructionRoll == lastRoll)
		{
			instructionRoll = UnityEngine.Random.Range(0, 4);
		}
		lastRoll = instructionRoll;
		switch (instructionRoll)
		{
		case 0:
			instructionType = GateInstructionType.Left;
			break;
		case 1:
			instructionType = GateInstructionType.Down;
			break;
		case 2:
			instructionType = GateInstructionType.Right;
			break;
		default:
			instructionType = GateInstructionType.Up;
			break;
		}
		// SendMessage calls instructionRolled on every component of this object; with Unity's
		// default option it logs an error if none has that method.
		gameObject.SendMessage("instructionRolled", instructionType);
	}
	
	public virtual void Update()
	{
		//If one finger pressed and released on panel then wobble the panel, or else if outside the panel then fade out
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				// Remember which gesture ID was current when this finger went down.
				touchID = trackingSwipeGestureID;
				fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam);
			}
			// If a two-finger swipe started meanwhile, the ID has moved on and this release is
			// ignored, so lifting the last swipe finger does not count as a tap.
			if (Input.GetTouch(0).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID)
			{
				// A finger that starts and ends inside the panel wobbles it, one that starts and
				// ends outside closes the gate, and one that crosses the edge does nothing.
				if (RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && fingerStartedOverPanel)
				{
					panelTapped();
				}
				if (!RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && !fingerStartedOverPanel)
				{
					fadeTapped();
				}
			}
		}
		//If two fingers pressed then perform swipe gesture tracking
		if (Input.touchCount == 2)
		{
			// Either finger beginning starts a new tracking coroutine; it fires on the frame
			// touchCount becomes 2.
			if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
			{
				StartCoroutine(trackSwipeGesture());
			}
		}
		//Back button
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			fadeTapped();
		}
	}
	
	public virtual void panelTapped()
	{
		print("Panel tapped");
		StartCoroutine(wobbleDialogue());
	}
	
	public virtual void fadeTapped()
	{
		print("FadeTapped");
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public virtual void OnDestroy()
	{
	}
	
	public virtual IEnumerator trackSwipeGesture()
	{
		//Generate new id for tracking swipe gesture
		trackingSwipeGestureID++;
		Vector2 delta1 = Vector2.zero;
		Vector2 delta2 = Vector2.zero;
		// Touch indices 0 and 1 are taken as the two fingers for the whole swipe, with deltas
		// measured from these starting points.
		Vector2 touch1InitPosition = Input.GetTouch(0).position;
		Vector2 touch2InitPosition = Input.GetTouch(1).position;
		// The deltas keep their values once a finger lifts, so the gesture is judged on the last
		// frame both fingers were down.
		while (Input.touchCount == 2)
		{
			lastTrackingTime = Time.time;
			delta1 = Input.GetTouch(0).position - touch1InitPosition;
			delta2 = Input.GetTouch(1).position - touch2InitPosition;
			yield return null;
		}
		GateInstructionType performedSwipeGesture1 = evaluateGesture(delta1);
		GateInstructionType performedSwipeGesture2 = evaluateGesture(delta2);
		// Wait for every finger to lift before judging, so success or wobble comes only after
		// release.
		while (Input.touchCount > 0)
		{
			lastTrackingTime = Time.time;
			yield return null;
		}
		// Both fingers must agree with each other and with the instruction. None never equals
		// a rolled direction, so it fails.
		if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType)
		{
			gatePassedSuccessfully();
		}
		else
		{
			StartCoroutine(wobbleDialogue());
		}
	}
	
	public virtual IEnumerator trackMouseGesture()
	{
		//Generate new id for tracking swipe gesture
		trackingSwipeGestureID++;
		Vector2 delta = Vector2.zero;
		Vector2 mouseInitPosition = Input.mousePosition;
		// Needs both mouse buttons held. The Vector3 difference converts to Vector2, dropping z.
		while (Input.GetMouseButton(0) && Input.GetMouseButton(1))
		{
			lastTrackingTime = Time.time;
			delta = Input.mousePosition - (Vector3)mouseInitPosition;
			yield return null;
		}
		GateInstructionType performedMouseGesture = evaluateGesture(delta);
		while (Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			lastTrackingTime = Time.time;
			yield return null;
		}
		print("Required: " + instructionType + ", Performed: " + performedMouseGesture + " (delta: " + delta + ")");
		if (performedMouseGesture == instructionType)
		{
			gatePassedSuccessfully();
		}
		else
		{
			StartCoroutine(wobbleDialogue());
		}
	}
	
	public virtual GateInstructionType evaluateGesture(Vector2 delta)
	{
		// The dominant axis must exceed three times the other. For example, (300, 90) reads as
		// horizontal, but (300, 110) returns None.
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y * 3))
		{
			// The length must also reach 20% of screen height on either axis. At height 1080 the
			// bar is 216, so (200, 10) returns None.
			if (Mathf.Abs(delta.x) >= Screen.height * 0.2f)
			{
				if (delta.x >= 0)
				{
					return GateInstructionType.Right;
				}
				else
				{
					return GateInstructionType.Left;
				}
			}
		}
		else if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x * 3))
		{
			if (Mathf.Abs(delta.y) >= Screen.height * 0.2f)
			{
				if (delta.y >= 0)
				{
					return GateInstructionType.Up;
				}
				else
				{
					return GateInstructionType.Down;
				}
			}
		}
		return GateInstructionType.None;
	}
	
	public virtual void gatePassedSuccessfully()
	{
		print("Successfull!!!!!");
		gameObject.SendMessage("gatePassed");
	}
	
	public virtual IEnumerator wobbleDialogue()
	{
		// Starting a wobble cancels any one in progress; only the newest run recentres the panel.
		wobbleID++;
		int internalID = wobbleID;
		float time = 0;
		float amount = 6;
		float startValue = amount;
		float duration = 0.75f;
		// Real time is used, so the wobble still runs when Time.timeScale is 0.
		float initTime = Time.realtimeSinceStartup;
		while (time < duration && wobbleID == internalID)
		{
			amount = Mathf.Lerp(startValue, 0, time / duration);
			// Amplitude falls from 6 to 0 over 0.75 s while sin(time * 40) gives about 6.4 shakes
			// per second. The first frame, at time 0, sits at x 0.
			float dX = Mathf.Sin(time * 40) * amount;
			// Only x is overwritten, so the panel's rest x is taken to be 0.
			panelRectTransform.anchoredPosition = new Vector2(dX, panelRectTransform.anchoredPosition.y);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		if (wobbleID == internalID)
		{
			panelRectTransform.anchoredPosition = new Vector2(0, panelRectTransform.anchoredPosition.y);
		}
	}
	
	public virtual IEnumerator animateIn()
	{
		float time = 0;
		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;
		float duration = 0.3f;
		while (time < duration)
		{
			// Scale eases from 0.75 to 1 with overshoot. Halfway through, BackOut gives about
			// 1.022 before settling.
			panelRectTransform.localScale = BackOut(time, startScale, changeInScale, duration, 1.70158f);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		// The loop ends before time reaches duration exactly, so the final scale is set outright.
		panelRectTransform.localScale = Vector3.one;
	}
	
	public virtual Vector3 BackOut(float t, Vector3 b, Vector3 c, float d, float overshoot)
	{
		// Shifts t into the range -1 to 0. At t = 0 the result is b, at t = d it is b + c, and
		// overshoot sets how far it passes b + c in between.
		t = t / d - 1;
		return c * (t * t * ((overshoot + 1) * t + overshoot) + 1) + b;
	}
}
