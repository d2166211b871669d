/*
 * Animates two renderers, the add and multiply ripple, held at the height waterLevel. Start snaps
 * the object to that height and hides both renderers. animateCircleRipple and animateTrailRipple
 * each do the following: move the object to a given point, show the renderers, tween their y
 * texture tiling and offset, scale and alpha every frame, and hide them when done. Both share
 * animateRippleID, so starting either one stops whichever is running.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public partial class Ripple : MonoBehaviour
{
	/// <summary>
	/// Y coordinate forced onto the object in Start and in every ripple, whatever height the given
	/// origin had.
	/// </summary>
	public float waterLevel = -0.08f;
	
	public float rippleDuration = 2;
	
	public Transform addRippleTransform;
	
	public Transform multiplyRippleTransform;
	
	private Renderer addRippleRenderer;
	
	private Renderer multiplyRippleRenderer;
	
	public float trailRippleDuration = 1;
	
	/// <summary>
	/// Bumped by each ripple coroutine; a running one that sees a newer value stops and leaves the
	/// renderers to the new one.
	/// </summary>
	private int animateRippleID;
	
	public virtual void Start()
	{
		transform.position = new Vector3(transform.position.x, waterLevel, transform.position.z);
		// The pool of periodic ripples is set up only when ripplePrefab is given, and the circle
		// and trail pair only when its transforms are given.
		if (ripplePrefab != null)
			SetUpRipplePool();
		if (addRippleTransform == null)
			return;
		// The multiply transform is read whenever the add transform is set, so the two must be
		// assigned together.
		addRippleRenderer = addRippleTransform.gameObject.GetComponent<Renderer>();
		multiplyRippleRenderer = multiplyRippleTransform.gameObject.GetComponent<Renderer>();
		addRippleRenderer.enabled = false;
		multiplyRippleRenderer.enabled = false;
	}
	
	public virtual IEnumerator animateCircleRipple(Vector3 originPos)
	{
		//Increase id causing any other 'animateRipple' coroutine to stop
		animateRippleID++;
		int internalID = animateRippleID;
		//Reset main transform position
		transform.position = originPos;
		// Keeps the origin's x and z and replaces its y with waterLevel.
		transform.position = new Vector3(transform.position.x, waterLevel, transform.position.z);
		// The circle starts 10% in. With rippleDuration 2 that is 0.2 s, giving tiling 1.7 and
		// offset -0.25 on the first frame.
		float time = rippleDuration * 0.1f;
		var startYTileAndYOffset = new Vector2(1, 0.5f);
		addRippleRenderer.enabled = true;
		multiplyRippleRenderer.enabled = true;
		while (time < rippleDuration && animateRippleID == internalID)
		{
			// Tiling runs from 1 to 8 and offset from 0.5 to -7 over rippleDuration.
			var tweenedYTileAndYOffset = Vector2.Lerp(startYTileAndYOffset, new Vector2(8, -7), time / rippleDuration);
			addRippleRenderer.material.mainTextureScale = new Vector2(addRippleRenderer.material.mainTextureScale.x, tweenedYTileAndYOffset.x);
			addRippleRenderer.material.mainTextureOffset = new Vector2(addRippleRenderer.material.mainTextureOffset.x, tweenedYTileAndYOffset.y);
			multiplyRippleRenderer.material.SetTextureScale("_AlphaTexture", new Vector2(1, tweenedYTileAndYOffset.x));
			multiplyRippleRenderer.material.SetTextureOffset("_AlphaTexture", new Vector2(0, tweenedYTileAndYOffset.y));
			// Scale and alpha are timed by trailRippleDuration instead, and Lerp clamps. With the
			// defaults (2 and 1), scale reaches 1.5 at 1 s and alpha 0.5 at 0.5 s, then both hold
			// while the texture keeps moving.
			var tweenedScale = Mathf.Lerp(1, 1.5f, time / trailRippleDuration);
			addRippleTransform.localScale = Vector3.one * tweenedScale;
			multiplyRippleTransform.localScale = Vector3.one * tweenedScale;
			var tweenedAlpha = Mathf.Lerp(0, 0.5f, time / (trailRippleDuration * 0.5f));
			addRippleRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, tweenedAlpha));
			multiplyRippleRenderer.material.color = new Color(multiplyRippleRenderer.material.color.r, multiplyRippleRenderer.material.color.g, multiplyRippleRenderer.material.color.b, tweenedAlpha);
			// Scaled deltaTime is used, so the ripple pauses when Time.timeScale is 0.
			time += Time.deltaTime;
			yield return null;
		}
		// Only the run that still owns the ID hides the renderers; a stopped run leaves them
		// visible for its successor.
		if (animateRippleID == internalID)
		{
			addRippleRenderer.enabled = false;
			multiplyRippleRenderer.enabled = false;
		}
	}
	
	public virtual IEnumerator animateTrailRipple(Vector3 originPos)
	{
		//Increase id causing any other 'animateRipple' coroutine to stop
		animateRippleID++;
		int internalID = animateRippleID;
		//Reset main transform position
		transform.position = originPos;
		transform.position = new Vector3(transform.position.x, waterLevel, transform.position.z);
		float time = 0;
		var startYTileAndYOffset = new Vector2(1, 0.5f);
		addRippleRenderer.enabled = true;
		multiplyRippleRenderer.enabled = true;
		while (time < trailRippleDuration && animateRippleID == internalID)
		{
			// The trail moves the texture a shorter way, tiling 1 to 2 and offset 0.5 to -1, over
			// trailRippleDuration starting from time 0.
			var tweenedYTileAndYOffset = Vector2.Lerp(startYTileAndYOffset, new Vector2(2, -1), time / trailRippleDuration);
			addRippleRenderer.material.mainTextureScale = new Vector2(addRippleRenderer.material.mainTextureScale.x, tweenedYTileAndYOffset.x);
			addRippleRenderer.material.mainTextureOffset = new Vector2(addRippleRenderer.material.mainTextureOffset.x, tweenedYTileAndYOffset.y);
			multiplyRippleRenderer.material.SetTextureScale("_AlphaTexture", new Vector2(1, tweenedYTileAndYOffset.x));
			multiplyRippleRenderer.material.SetTextureOffset("_AlphaTexture", new Vector2(0, tweenedYTileAndYOffset.y));
			var tweenedScale = Mathf.Lerp(1, 1.5f, time / trailRippleDuration);
			addRippleTransform.localScale = Vector3.one * tweenedScale;
			multiplyRippleTransform.localScale = Vector3.one * tweenedScale;
			var tweenedAlpha = Mathf.Lerp(0, 0.5f, time / (trailRippleDuration * 0.5f));
			// Alpha is halved here, so the trail peaks at 0.25 against the circle's 0.5.
			addRippleRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, tweenedAlpha * 0.5f));
			multiplyRippleRenderer.material.color = new Color(multiplyRippleRenderer.material.color.r, multiplyRippleRenderer.material.color.g, multiplyRippleRenderer.material.color.b, tweenedAlpha * 0.5f);
			time += Time.deltaTime;
			yield return null;
		}
		if (animateRippleID == internalID)
		{
			addRippleRenderer.enabled = false;
			multiplyRippleRenderer.enabled = false;
		}
	}
}
