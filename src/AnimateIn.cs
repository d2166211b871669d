/*
 * Scales a UI element up from a smaller size to its rest size with an overshooting ease each time
 * it is enabled. It uses real time, so it still plays while the time scale is zero. When
 * localScaleAffector is set, both end values are divided by its x scale to cancel that scale.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnimateIn : MonoBehaviour {
    public float animateFrom = 0.67f;
    public float duration = 0.3f;
    public float overshoot = 1.7f;
    public RectTransform localScaleAffector;
    private int animateInID;

    private void OnEnable()
    {
        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        // A newer run bumps the counter, so an older loop sees a mismatched ID, exits and skips
        // writing the final scale.
        animateInID++;
        int internalID = animateInID;
        

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

        float targetValue = localScaleAffector == null ? 1 : 1 / localScaleAffector.localScale.x;
        float startValue = animateFrom;
        if (localScaleAffector != null)
        {
            startValue *= (1 / localScaleAffector.localScale.x);
        }

        float time = 0;
        float initTime = Time.realtimeSinceStartup;

        while (time < duration && animateInID == internalID)
        {
            float x = time / duration - 1;
            // Back ease-out: t is 0 at x = -1 and 1 at x = 0, peaking above 1 between; with
            // overshoot 1.7 and x = -0.5, t = 0.25 * 0.35 + 1 ≈ 1.09.
            float t = x * x * ((overshoot + 1) * x + overshoot) + 1;
            rectTransform.localScale = Vector3.one * Mathf.LerpUnclamped(startValue, targetValue, t);

            time = Time.realtimeSinceStartup - initTime;
            yield return null;
        }

        if (animateInID == internalID)
        {
            rectTransform.localScale = Vector3.one * targetValue;
        }
    }

}
