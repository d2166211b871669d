/*
 * Drives the recording panel's visuals from VoiceRecordingEngine's static state. Enabling the
 * panel fades the backdrop in, resets the circles and lowers three MusicManager sources to 0.05.
 * Disabling restores them to 1 and clears UIMenu.isTriggeringVoiceRecProcess. Each frame, Update
 * smooths currentInputLevel into the wave circle's scale and colour. The first frame that
 * isRecordingRecognizedVoice is true crossfades the grey circle to the green one. Hide shrinks the
 * panel and then deactivates it, which runs OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoiceRecordingUI : MonoBehaviour
{
    public Color waveCircleInactiveColor = Color.red;
    public Color waveCircleActiveColor = Color.green;
    public CanvasGroup bigCircleGreenGroup;
    public CanvasGroup bigCircleGreyGroup;
    public Image waveCircle;
    public Image faderImage;
    public GameObject speakUpPrompt;
    public Button backButton;

    float smoothedInputLevel;
    float velocity;

    /// <summary>
    /// Reset on each enable, so the grey-to-green switch runs once per showing.
    /// </summary>
    bool voiceRecognized;

    void OnEnable()
    {
        faderImage.gameObject.SetActive(true);
        StartCoroutine(FadeInBG(new Color(1, 1, 1, 0), new Color(1, 1, 1, .5f), .6f));

        voiceRecognized = false;

        bigCircleGreenGroup.gameObject.SetActive(false);
        bigCircleGreyGroup.gameObject.SetActive(true);
        bigCircleGreyGroup.alpha = 1;
        backButton.gameObject.SetActive(true);

        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.audioSource, .05f, .3f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.partyAudioSource,  .05f, .3f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.sfxAudioSource,  .05f, .3f);

        // The circle starts at zero, and Update sets its real size from the first frame on.
        waveCircle.rectTransform.localScale = Vector3.zero;
    }

    void OnDisable()
    {
        UIMenu.isTriggeringVoiceRecProcess = false;
        faderImage.gameObject.SetActive(false);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.audioSource, 1, .5f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.partyAudioSource, 1, .5f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.sfxAudioSource, 1, .5f);

        speakUpPrompt.SetActive(false);
        backButton.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Smoothing over about 0.05 s keeps the circle from jittering with each frame's raw level.
        smoothedInputLevel = Mathf.SmoothDamp(smoothedInputLevel, VoiceRecordingEngine.currentInputLevel, ref velocity, .05f);

        if (VoiceRecordingEngine.isRecordingRecognizedVoice)
        {
            waveCircle.color = waveCircleActiveColor;
            // The scale is level / minVoiceLevel × 0.9 + 1.1, capped at 3. Silence gives 1.1, and
            // a level equal to the threshold gives 2.0.
            float scale = Mathf.Clamp(((smoothedInputLevel / VoiceRecordingEngine.minVoiceLevel) * .9f) + 1.1f, 0, 3);
            waveCircle.rectTransform.localScale = Vector3.one * scale;

            if (speakUpPrompt.activeInHierarchy)
                speakUpPrompt.SetActive(false);

            if (!voiceRecognized)
            {
                voiceRecognized = true;
                StartCoroutine(SwitchGreyCircleToGreen());
            }
        }
        else
        {
            waveCircle.color = waveCircleInactiveColor;
            // Before voice is recognised the cap is 1.9, so even input at the threshold (which
            // would give 2.0) stays smaller than the active circle can grow.
            float scale = Mathf.Clamp(((smoothedInputLevel / VoiceRecordingEngine.minVoiceLevel) * .9f) + 1.1f, 0, 1.9f);
            waveCircle.rectTransform.localScale = Vector3.one * scale;
        }

    }

    public void Hide()
    {
        StartCoroutine(HideCoroutine());
        // The fade starts from the backdrop's current colour, so it continues smoothly even if the
        // fade-in hasn't finished.
        StartCoroutine(FadeInBG(faderImage.color, new Color(1, 1, 1, 0), .3f));

        // Volumes are restored right away here, and again by OnDisable once HideCoroutine
        // deactivates the object.
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.audioSource, 1, .5f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.partyAudioSource, 1, .5f);
        MusicManager.Instance.FadeAudioTo(MusicManager.Instance.sfxAudioSource, 1, .5f);
    }

    IEnumerator HideCoroutine()
    {
        float time = 0;
        float duration = .3f;
        while (time < duration)
        {
            time += Time.deltaTime;
            float t = time / duration;
            // Squaring t makes the shrink start slowly and speed up toward the end.
            t *= t;
            transform.localScale = Vector3.one * Mathf.Lerp(1, 0, t);
            yield return null;
        }
        // The scale is reset before deactivating, so the next OnEnable shows the panel at full
        // size.
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    IEnumerator FadeInBG(Color startColor, Color targetColor, float duration)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            faderImage.color = Color.Lerp(startColor, targetColor, time / duration);
            yield return null;
        }
    }

    IEnumerator SwitchGreyCircleToGreen()
    {
        float time = 0;
        float duration = .3f;

        bigCircleGreenGroup.gameObject.SetActive(true);
        bigCircleGreyGroup.gameObject.SetActive(true);
        while (time < duration)
        {
            time += Time.deltaTime;
            float t = time / duration;
            bigCircleGreenGroup.alpha = t;
            bigCircleGreyGroup.alpha = 1 - t;
            yield return null;
        }

        // The grey group is turned off only once its alpha has reached zero.
        bigCircleGreyGroup.gameObject.SetActive(false);

    }
}
