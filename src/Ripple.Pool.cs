/*
 * Sets up a fixed pool of ripple objects, each instanced from the prefab with an additive renderer
 * on child 0 and a multiply renderer on child 1, hidden until used. When ripplesPeriod is
 * positive, a looping coroutine starts one ripple animation per period and cycles through the pool
 * slots in turn. Each animation bumps its slot's entry in animIDs, so a newer run on the same slot
 * ends the older one's loop and skips its final hide. An animation places both children at
 * waterLevel under this object, tweens texture tiling and offset, scale and alpha over
 * rippleDuration, then hides the renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Ripple : MonoBehaviour
{
    public GameObject ripplePrefab;

    int numberOfRipples;
    Transform[] addRippleTransforms;
    Transform[] multiplyRippleTransforms;
    Renderer[] addRippleRenderers;
    Renderer[] multiplyRippleRenderers;

    /// <summary>
    /// One counter per pool slot. An animation keeps running only while the slot's counter still
    /// equals the value it read at its start.
    /// </summary>
    int[] animIDs;

    public float ripplesPeriod = 1.5f; //turn off if you want it manual

    public float rippleScale = 1;

    // Use this for initialization
    void SetUpRipplePool ()
    {
        // Enough objects to cover overlapping ripples: 2 s / 1.5 s gives 2, and none when manual.
        // The periodic loop starts only when ripplesPeriod is above 0.
        numberOfRipples = ripplesPeriod > 0 ? Mathf.CeilToInt(rippleDuration / ripplesPeriod) : 0;
        addRippleTransforms = new Transform[numberOfRipples];
        multiplyRippleTransforms = new Transform[numberOfRipples];
        addRippleRenderers = new Renderer[numberOfRipples];
        multiplyRippleRenderers = new Renderer[numberOfRipples];
        animIDs = new int[numberOfRipples];

        for (int i = 0; i < numberOfRipples; i++)
        {
            GameObject ripple = Instantiate(ripplePrefab);
            ripple.transform.position = transform.position;
            addRippleTransforms[i] = ripple.transform.GetChild(0);
            multiplyRippleTransforms[i] = ripple.transform.GetChild(1);
            addRippleRenderers[i] = addRippleTransforms[i].GetComponent<Renderer>();
            multiplyRippleRenderers[i] = multiplyRippleTransforms[i].GetComponent<Renderer>();
            addRippleRenderers[i].enabled = false;
            multiplyRippleRenderers[i].enabled = false;
        }

        if (ripplesPeriod > 0)
            StartCoroutine(DoRipplesPeriodically());

    }


    IEnumerator DoRipplesPeriodically()
    {
        int pointer = 0;
        while (true)
        {
            // If the slot is still animating, the new run takes it over and restarts it at the
            // current position.
            StartCoroutine(AnimateRipple(pointer));
            pointer++;
            if (pointer >= numberOfRipples) pointer = 0;
            yield return new WaitForSeconds(ripplesPeriod);
        }
    }


    IEnumerator AnimateRipple(int i)
    {

        // Bumping the counter invalidates any earlier run on this slot. That run sees the mismatch
        // at its next frame and exits without disabling the renderers the new run is now using.
        animIDs[i]++;
        int internalID = animIDs[i];

        //Animate texture offset and tile
        float time = rippleDuration * .1f;
        Vector2 startYTileAndYOffset = new Vector2(1, .5f);
        // The current scale and offset are copied so their x components keep the material's
        // values; only y is overwritten below.
        Vector2 texScale = addRippleRenderers[i].material.mainTextureScale;
        Vector2 textOffset = addRippleRenderers[i].material.mainTextureOffset;

        // The colour is read once so the multiply material keeps its RGB and only its alpha
        // changes each frame.
        Color c = multiplyRippleRenderers[i].material.color;


        addRippleRenderers[i].enabled = true;
        multiplyRippleRenderers[i].enabled = true;

        // Ripples appear under the object's x and z but at the water height.
        Vector3 pos = transform.position;
        pos.y = waterLevel;
        addRippleTransforms[i].position = pos;
        multiplyRippleTransforms[i].position = pos;

        while (time < rippleDuration && animIDs[i] == internalID)
        {
            // Because time starts at a tenth of rippleDuration, the tween begins 10% of the way
            // along. Halfway through, y tiling is 1 + 7 × 0.5 = 4.5 and y offset is .5 − 7.5 × 0.5
            // = −3.25.
            Vector2 tweenedYTileAndYOffset = Vector2.Lerp(startYTileAndYOffset, new Vector2(8, -7), time / rippleDuration);
            texScale.y = tweenedYTileAndYOffset.x;
            textOffset.y = tweenedYTileAndYOffset.y;
            addRippleRenderers[i].material.mainTextureScale = texScale;
            addRippleRenderers[i].material.mainTextureOffset = textOffset;
            multiplyRippleRenderers[i].material.SetTextureScale("_AlphaTexture", new Vector2(1, tweenedYTileAndYOffset.x));
            multiplyRippleRenderers[i].material.SetTextureOffset("_AlphaTexture", new Vector2(0, tweenedYTileAndYOffset.y));

            //Tween scales
            float tweenedScale = Mathf.Lerp(1, 1.5f, time / rippleDuration);
            // The size grows from 1 to 1.5 times rippleScale over the duration.
            addRippleTransforms[i].localScale = Vector3.one * tweenedScale * rippleScale;
            multiplyRippleTransforms[i].localScale = Vector3.one * tweenedScale * rippleScale;

            //Tween alpha
            float alpha = Tween.QuadOut(time, 0, .5f, rippleDuration * .5f);
            // The alpha tween is given half of rippleDuration as its length, while the loop runs
            // for the full duration.
            addRippleRenderers[i].material.SetColor("_TintColor", new Color(.5f, .5f, .5f, alpha));
            c.a = alpha;
            multiplyRippleRenderers[i].material.color = c;

            time += Time.deltaTime;
            yield return null;
        }
        // Only the latest run on the slot hides it, so a slot that has been reused keeps showing
        // the new ripple.
        if(animIDs[i] == internalID)
        {
            //turn off
            addRippleRenderers[i].enabled = false;
            multiplyRippleRenderers[i].enabled = false;
        }
    }
}
