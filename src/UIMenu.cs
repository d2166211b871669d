/*
 * Awake picks a reference height for the CanvasScaler from screen dpi and height. It stores the
 * static canvasScale and canvasSize that turn screen positions into canvas positions.
 * TriggerVoiceRecordProcess treats a touch as a long press. After 0.3 s it shows a mic image at
 * the touch point and fills a radial image over 0.67 s. Lifting or moving the finger fades the
 * image out. Holding opens the recording panel, slides it to the canvas centre, stores the animal
 * in GameController and sends StartRecording to the panel. isTriggeringVoiceRecProcess stays true
 * from the press until the gesture is dropped or the recording UI is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scales the UI canvas and triggers the voice recording process
/// </summary>

public class UIMenu : MonoBehaviour
{
    public static UIMenu Instance = null;
    public static bool isTriggeringVoiceRecProcess = false;
    public static float canvasScale = 1;
    public static Vector2 canvasSize;

    public CanvasScaler canvasScaler;
    public Image recordingTriggerMicImage;
    public Image recordingTriggerRadialImage;
    public RectTransform recordingPanel;
    public Button deleteAllCustomAudioButton;
    public RectTransform canvasRect;
    public GameObject genericMessagePrefab;
    private int fadeOutRecordingTriggerID = 0;

    private void Awake()
    {
        Instance = this;

        float dpi = Screen.dpi;
        float referenceResolutionY = 500;
        // A dpi under 2 (Screen.dpi gives 0 when the value is unknown), or a height that is a
        // multiple of 768, uses 768.
        if ( (dpi < 2) || ((Screen.height % 768) == 0) )
        {
            referenceResolutionY = 768;
        }
        else if ((Screen.height % 1024) == 0)
        {
            referenceResolutionY = 1024;
        }
        else
        {
            // The diagonal is measured in inches. For example, 1920×1080 at 160 dpi gives about
            // 2202.9 px / 160 = 13.8 in, which is over 7, so 768 is used; the same screen at 400
            // dpi gives 5.5 in and keeps 500.
            float screenDiag = Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width);
            float screenDiagInches = screenDiag / dpi;
            screenDiagInches = Mathf.Round(screenDiagInches * 10) / 10;
            if (screenDiagInches > 7)
            {
                referenceResolutionY = 768;
            }
        }
        canvasScaler.referenceResolution = new Vector2(canvasScaler.referenceResolution.x, referenceResolutionY);
        // For example, a reference of 768 on a 1536 px tall screen gives a scale of 0.5, and the
        // canvas width becomes Screen.width × 0.5.
        canvasScale = referenceResolutionY / Screen.height;
        canvasSize = new Vector2(Screen.width * canvasScale, referenceResolutionY);

    }

    // Use this for initialization
    void Start()
    {
    }

    public void TriggerVoiceRecordProcess(InputManager.MyTouch touch, Animal animal)
    {
        StartCoroutine(TriggerVoiceRecordCoroutine(touch, animal));
    }

    IEnumerator TriggerVoiceRecordCoroutine(InputManager.MyTouch touch, Animal animal)
    {
        Debug.Log("TriggerVoiceRecordCoroutine");
        isTriggeringVoiceRecProcess = true;

        //wait for a short period to see if this tap is triggering the voice rec process or it's just a random tap somewhere on the screen
        float time = 0;
        // A short grace period lets a plain tap end before any UI appears.
        while (time < .3f && touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
        {
            time += Time.deltaTime;
            yield return null;
        }

        //size of a fingertip I should say
        float maxFingerTravelDistance = Screen.height * .05f;
        // Lifting the finger, or moving it more than 5% of the screen height within the grace
        // period, counts as an ordinary tap.
        if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended || touch.travelled > maxFingerTravelDistance)
        {
            isTriggeringVoiceRecProcess = false;
            yield break;
        }

        // Bumping the ID stops any fade-out still running, so it can't hide the mic image that is
        // being shown again.
        fadeOutRecordingTriggerID++;
        recordingTriggerMicImage.gameObject.SetActive(true);
        recordingTriggerMicImage.rectTransform.anchoredPosition = ScreenPosToCanvasPos(touch.initPos);
        time = 0;
        float duration = .67f;
        while (time < duration && touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended && touch.travelled < maxFingerTravelDistance)
        {
            time += Time.deltaTime;
            // Progress jumps to 1 in the last 0.1 s. For example, at time 0.6 (at least 0.57) the
            // fill is already full.
            float progress = (time < (duration-.1f)) ? time / duration : 1;
            recordingTriggerRadialImage.fillAmount = progress;
            recordingTriggerMicImage.color = new Color(1, 1, 1, .3f + .7f * progress);
            yield return null;
        }

        // A release before 0.57 s fades out from the progress reached so far. A release after that
        // point still counts as a full hold.
        if (time < (duration-.1f))
        {
            isTriggeringVoiceRecProcess = false;
            StartCoroutine(FadeOutRecordingTrigger(time / duration));
            yield break;
        }
        recordingTriggerMicImage.gameObject.SetActive(false);
        recordingPanel.gameObject.SetActive(true);

        // The panel slides from 77 units above the mic image to the centre of the canvas.
        Vector2 initPos = recordingTriggerMicImage.rectTransform.anchoredPosition + Vector2.up * 77;
        Vector2 targetPos = UIMenu.canvasSize * .5f;

        HintManager.Instance.RecordingFiguredOut = true;
        // The slide finishes before the animal is handed over and recording begins.
        yield return StartCoroutine(AnimatePosFromTo(recordingPanel, initPos, targetPos, .3f));
        

        GameController.Instance.animalToRecord = animal;
        // SendMessage calls StartRecording on the panel's components with the animal as the
        // argument.
        recordingPanel.SendMessage("StartRecording", animal);



    }

    IEnumerator AnimatePosFromTo(RectTransform rect, Vector2 initPos, Vector2 targetPos, float duration)
    {
        float time = 0;
        Vector2 changeInPos = targetPos - initPos;

        while (time < duration)
        {
            time += Time.deltaTime;
            // Clamping makes the last frame evaluate the tween at exactly the duration.
            if (time > duration) time = duration;

            rect.anchoredPosition = Tween.QuadInOut(time, initPos, changeInPos, duration);

            yield return null;
        }
    }

    IEnumerator FadeOutRecordingTrigger(float progress)
    {
        // Each fade takes a new ID, so a later fade or press stops this one and its final
        // deactivation.
        fadeOutRecordingTriggerID++;
        int internalID = fadeOutRecordingTriggerID;
        while (progress > 0 && fadeOutRecordingTriggerID == internalID)
        {
            recordingTriggerRadialImage.fillAmount = progress;
            recordingTriggerMicImage.color = new Color(1, 1, 1, progress);
            // Fades at 1.5 per second. For example, from progress 0.5 it lasts about 0.33 s.
            progress -= Time.deltaTime * 1.5f;
            yield return null;
        }
        if (fadeOutRecordingTriggerID == internalID)
            recordingTriggerMicImage.gameObject.SetActive(false);
    }

    public Vector2 ScreenPosToCanvasPos(Vector2 screenPos)
    {
        return screenPos * canvasScale;
    }

    public Vector2 GetCanvasPos(RectTransform rect)
    {
        // The camera is looked up on this same GameObject.
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(GetComponent<Camera>(), rect.transform.position);
        return screenPos * canvasScale;
    }
}
