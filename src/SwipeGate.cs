/*
 * A dialog gate that requires a two-finger swipe in a randomly chosen direction before it raises
 * onPass. Start rolls the direction and shows its localized instruction. Update starts
 * TrackSwipeGesture when a finger lands while two are down, and treats a one-finger tap inside the
 * panel as a failure and one outside as closing the gate. A gesture passes only when both fingers'
 * movements evaluate to the required direction. Otherwise the panel wobbles and, if rerollOnFail
 * is set, a new direction is rolled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Serializable so the event, which carries the rolled direction, can be wired in the inspector.
/// </summary>
[System.Serializable]
public class MyGateInstructionTypeEvent : UnityEvent<SwipeGate.GateInstructionType>
{

}

public class SwipeGate : MonoBehaviour
{
    public enum GateInstructionType { Left, Up, Right, Down, None }

    public RectTransform panelRectTransform;
    public bool rerollOnFail;
    /// <summary>
    /// Static, so consecutive rolls across every gate never repeat; starting at 0 means the first
    /// roll is never Left.
    /// </summary>
    private static int lastRoll = 0;
    public Text instructionText;
    public string swipeLeftKey;
    public string swipeRightKey;
    public string swipeUpKey;
    public string swipeDownKey;

    public MyGateInstructionTypeEvent onInstructionRolled;
    public UnityEvent onPass;

    private GateInstructionType instructionType;
    private float lastTrackingTime;
    /// <summary>
    /// Bumped whenever a gesture starts. A landing finger copies it into touchID, so a later
    /// one-finger release counts as a tap only if no two-finger gesture began in between.
    /// </summary>
    private int trackingSwipeGestureID;
    private int touchID;
    private bool fingerStartedOverPanel;

    private Camera cam;
    // Use this for initialization
    void Start()
    {
        // The camera for the panel hit tests is taken from the gate's parents; it is null if none
        // is found.
        cam = gameObject.GetComponentInParent<Camera>();
        RollInstruction();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                touchID = trackingSwipeGestureID;
                fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam);
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID )
            {
                // A tap must start and end on the same side of the panel edge; a touch that
                // crosses it does nothing.
                if(RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && fingerStartedOverPanel )
                {
                    PanelTapped();
                }
                if (!RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && !fingerStartedOverPanel )
                {
                    FadeTapped();
                }
            }
        }
        

        if (Input.touchCount == 2)
        {
            // Checked every frame, so a gesture starts when either finger of the pair reports
            // Began.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                StartCoroutine(TrackSwipeGesture());
            }
        }
    }

    private void RollInstruction()
    {
        int roll = lastRoll;
        // Integer Random.Range excludes 4, so values are 0 to 3, and the loop repeats until the
        // value differs from the previous one.
        while (roll == lastRoll)
        {
            roll = Random.Range(0, 4);
        }
        lastRoll = roll;

        switch (roll)
        {
            case 0:
                instructionType = GateInstructionType.Left;
                instructionText.text = TextLocalization.GetString(swipeLeftKey);
                break;
            case 1:
                instructionType = GateInstructionType.Down;
                instructionText.text = TextLocalization.GetString(swipeDownKey);
                break;
            case 2:
                instructionType = GateInstructionType.Right;
                instructionText.text = TextLocalization.GetString(swipeRightKey);
                break;
            // Roll 1 maps to Down and 3 to Up, not in enum order.
            default:
                instructionType = GateInstructionType.Up;
                instructionText.text = TextLocalization.GetString(swipeUpKey);
                break;
        }

        onInstructionRolled.Invoke(instructionType);
    }

    private void PanelTapped()
    {
        Debug.Log("Panel tapped");
        StartCoroutine(WobbleDialogue());
        if (rerollOnFail)
        {
            RollInstruction();
        }
    }

    public void FadeTapped()
    {
        Debug.Log("FadeTapped");
        Destroy(gameObject);
    }

    private IEnumerator TrackSwipeGesture()
    {
        // The bump makes a finger lifted after this point fail the touchID check, so ending the
        // gesture isn't taken as a tap.
        trackingSwipeGestureID++;

        Vector2 delta1 = Vector2.zero;
        Vector2 delta2 = Vector2.zero;

        Vector2 touch1InitPosition = Input.GetTouch(0).position;
        Vector2 touch2InitPosition = Input.GetTouch(1).position;

        // The deltas keep the last positions seen with both fingers down; lifting either finger
        // ends measurement.
        while (Input.touchCount == 2)
        {
            lastTrackingTime = Time.time;
            delta1 = Input.GetTouch(0).position - touch1InitPosition;
            delta2 = Input.GetTouch(1).position - touch2InitPosition;
            yield return null;
        }

        GateInstructionType performedSwipeGesture1 = EvaluateGesture(delta1);
        GateInstructionType performedSwipeGesture2 = EvaluateGesture(delta2);
        // The result is applied only after every finger is up.
        while (Input.touchCount > 0)
        {
            lastTrackingTime = Time.time;
            yield return null;
        }

        if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType)
        {
            GatePassedSuccessfully();
        }
        else
        {
            StartCoroutine(WobbleDialogue());
            if (rerollOnFail)
            {
                RollInstruction();
            }
        }
    }

    private IEnumerator TrackMouseGesture()
    {
        trackingSwipeGestureID++;

        Vector2 delta = Vector2.zero;
        Vector2 mouseInitPosition = Input.mousePosition;
        while (Input.GetMouseButton(0) && Input.GetMouseButton(1))
        {
            lastTrackingTime = Time.time;
            delta = (Vector2)Input.mousePosition - mouseInitPosition;
            yield return null;
        }
        GateInstructionType performedMouseGesture = EvaluateGesture(delta);
        while (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            lastTrackingTime = Time.time;
            yield return null;
        }
        Debug.Log("Required: " + instructionType + ", Performed: " + performedMouseGesture + " (delta: " + delta + ")");
        if (performedMouseGesture == instructionType)
        {
            GatePassedSuccessfully();
        }
        else
        {
            StartCoroutine(WobbleDialogue());
            if (rerollOnFail)
            {
                RollInstruction();
            }
        }
    }

    /// <summary>
    /// A direction counts only when one axis exceeds three times the other and reaches 20% of
    /// screen height (both axes use height). On a 1000-pixel-high screen, (-250, 50) is Left,
    /// (-150, 20) is too short, and (200, 100) is too diagonal.
    /// </summary>
    private GateInstructionType EvaluateGesture(Vector2 delta)
    {
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y * 3))
        {
            if (Mathf.Abs(delta.x) < Screen.height * 0.2f)
                return GateInstructionType.None;

            if (delta.x < 0)
            {
                return GateInstructionType.Left;
            }
            else
            {
                return GateInstructionType.Right;
            }
        }
        else if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x * 3))
        {
            if (Mathf.Abs(delta.y) < Screen.height * 0.2f)
                return GateInstructionType.None;

            if (delta.y < 0)
            {
                return GateInstructionType.Down;
            }
            else
            {
                return GateInstructionType.Up;
            }
        }
        else
        {
            return GateInstructionType.None;
        }
    }

    private void GatePassedSuccessfully()
    {
        Debug.Log("Successfull!!!!!");
        onPass.Invoke();
    }

    int wobbleID;
    /// <summary>
    /// Shakes the panel sideways with a sine whose amplitude falls from 6 to 0 over 0.75 s of real
    /// time. Only x is driven and it is written absolutely, so the panel's rest x must be 0. A
    /// newer wobble stops older loops without resetting x.
    /// </summary>
    private IEnumerator WobbleDialogue()
    {
        wobbleID++;
        int internalID = wobbleID;
        float time = 0;
        float amount = 6;
        float startValue = amount;
        float duration = 0.75f;
        float initTime = Time.realtimeSinceStartup;
        Vector2 pos = panelRectTransform.anchoredPosition;
        while (time < duration && wobbleID == internalID)
        {
            amount = Mathf.Lerp(startValue, 0, time / duration);
            pos = panelRectTransform.anchoredPosition;
            // A factor of 40 on time gives about 6.4 oscillations per second (40 / 2π).
            pos.x = Mathf.Sin(time * 40) * amount;
            panelRectTransform.anchoredPosition = pos;
            time = Time.realtimeSinceStartup - initTime;
            yield return null;
        }
        if (wobbleID == internalID)
        {
            pos.x = 0;
            panelRectTransform.anchoredPosition = pos;
        }
    }
}
