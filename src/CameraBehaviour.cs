/*
 * Drives a camera rig. Its parent follows the target's x position with smoothing. The child camera
 * is offset opposite the device's tilt and keeps looking at lookAtTarget. OverrideCamera tweens
 * the camera to a fixed pose and suspends following. Following stays off until ResetCamera
 * finishes easing the rig back. Both animations share animCamID, so the newest one wins. A
 * separate fade coroutine tints a full-screen renderer and has its own counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraBehaviour : MonoBehaviour
{
	public Transform targetToFollow;
	public Transform lookAtTarget;
	public Transform camTransform;

	public Vector2 accelerometerCamTiltRange;

	public delegate void CoroutineEndCallback ();
	public Renderer fadeRenderer;
	private Vector3 followingVelocity = Vector3.zero;
	private Vector3 tiltingVelocity = Vector3.zero;
	public static CameraBehaviour Instance;

	void Awake()
	{
		Instance = this;
	}
	private Vector3 targetParentPos;
	private bool camOverride;
	
	private Vector3 initLookAtTargetLocalPos;

	private Vector3 acceleration = Vector3.zero;
	void Start ()
	{
		initLookAtTargetLocalPos = lookAtTarget.localPosition;
		// Only the x of targetParentPos is updated later, so the rig keeps its starting y and z.
		targetParentPos = transform.position;
	}
	
	void Update ()
	{
		if (!camOverride)
		{
			targetParentPos.x = targetToFollow.position.x;
			transform.position = Vector3.SmoothDamp (transform.position,targetParentPos,ref followingVelocity,0.5f);

			acceleration.x = Input.acceleration.x;
			// Maps device y tilt to a clamped range of -1 to 1. For example, -0.5 gives 0, -1
			// gives -1 and 0 gives 1. Both axes are then scaled by the tilt range and applied
			// negated.
			acceleration.y = Mathf.Clamp((Input.acceleration.y * 2f + 1),-1f,1f);

			acceleration.x *= accelerometerCamTiltRange.x;
			acceleration.y *= accelerometerCamTiltRange.y;

			camTransform.localPosition = Vector3.SmoothDamp (camTransform.localPosition	, -acceleration, ref tiltingVelocity,0.1f);
			camTransform.LookAt (lookAtTarget);


		}
	}

	/// <summary>
	/// overrides the camera to move to given position, rotation and may call a function after it arrived target
	/// </summary>
	/// <param name="targetPos">Target position.</param>
	/// <param name="targetEuler">Target euler.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="callback">Callback.</param>
	public void OverrideCamera (Vector3 targetPos,Vector3 targetEuler,float duration = 2,CoroutineEndCallback callback = null)
	{
		StartCoroutine (AnimateCameraTo(targetPos,targetEuler,duration,callback));
	}

	int animCamID = 0;
	IEnumerator AnimateCameraTo(Vector3 targetPos,Vector3 targetEuler, float duration,CoroutineEndCallback callback = null)
	{
		camOverride = true;

		// This counter is shared with ResetCamCoroutine, so starting either animation stops the
		// other one's loop.
		animCamID++;
		int internalID = animCamID;

		Vector3 startPos = camTransform.position;
		Quaternion startRot = camTransform.rotation;

		Quaternion targetRot = Quaternion.Euler (targetEuler);

		float time = 0;
		while (time < duration && animCamID == internalID)
		{
			float t = Tween.QuadInOut(time,0,1,duration);
			camTransform.position = Vector3.Lerp (startPos,targetPos,t);
			camTransform.rotation = Quaternion.Lerp (startRot,targetRot,t);
			time += Time.deltaTime;
			yield return null;
		}

		// A superseded override never snaps or calls its callback. camOverride stays true
		// afterwards until a reset completes.
		if (animCamID == internalID)
		{
			camTransform.position = targetPos;
			camTransform.rotation = targetRot;

			if (callback != null)
			{
				callback ();
			}
		}
	}

	public void ResetCamera(float d)

	{
		StartCoroutine (ResetCamCoroutine(d));
	}

	IEnumerator ResetCamCoroutine (float duration)
	{
		camOverride = true;

		animCamID ++;
		int internalID = animCamID;
		// The camera is detached while the parent jumps to the target's x, then reattached keeping
		// its world pose. The look-at point is then placed 10 units ahead so the first LookAt
		// doesn't turn the camera.
		camTransform.SetParent (null);
		targetParentPos.x = targetToFollow.position.x;
		transform.position = targetParentPos;
		camTransform.SetParent(transform,true);
		lookAtTarget.position = camTransform.position + (camTransform.forward * 10f);

		float time = 0;
		Vector3 lookAtTargetStartLocPos = lookAtTarget.localPosition;
		Vector3 camStartLocPos = camTransform.localPosition;
		Vector3 targetLocPos = Vector3.zero;

		// Clearing the velocities keeps stale momentum from the earlier follow out of the
		// restarted smoothing.
		followingVelocity = Vector3.zero;
		tiltingVelocity = Vector3.zero;

		while (time < duration && animCamID == internalID)
		{
			targetParentPos.x = targetToFollow.position.x;
			transform.position = Vector3.SmoothDamp (transform.position,targetParentPos,ref followingVelocity,0.5f);

			acceleration.x = Input.acceleration.x;
			acceleration.y = Mathf.Clamp((Input.acceleration.y * 2f + 1),-1f,1f);

			acceleration.x *= accelerometerCamTiltRange.x;
			acceleration.y *= accelerometerCamTiltRange.y;

			targetLocPos = -acceleration;

			float t = Tween.QuadInOut(time,0,1,duration);
			camTransform.localPosition = Vector3.Lerp (camStartLocPos,targetLocPos,t);
			lookAtTarget.localPosition = Vector3.Lerp (lookAtTargetStartLocPos,initLookAtTargetLocalPos,t);
			camTransform.LookAt (lookAtTarget);

			time += Time.deltaTime;
			yield return null;
		}

		if (animCamID == internalID)
		{
			lookAtTarget.localPosition = initLookAtTargetLocalPos;
			// With duration 0 the loop never runs, so the camera is placed straight at the tilt
			// offset here.
			if (duration == 0)
			{
				camTransform.localPosition = -acceleration;
			}
			camOverride = false;
		}
	}

	int fadeAnimID;
	public void Fade(Color fromColor, Color toColor, float duration)
	{
		StartCoroutine (FadeAnim (fromColor,toColor,duration));
	}

	IEnumerator FadeAnim(Color fromColor, Color toColor, float duration)
	{
		fadeAnimID++;
		int internalID = fadeAnimID;
		float time = 0;

		// The fade object is hidden again only when the fade ends fully transparent. A duration of
		// 0 skips the loop and applies toColor at once.
		fadeRenderer.gameObject.SetActive(true);

		while (time < duration && internalID == fadeAnimID)
		{
			fadeRenderer.material.color = Color.Lerp(fromColor,toColor,time / duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (internalID == fadeAnimID)
		{
			fadeRenderer.material.color = toColor;
			if (toColor.a <= 0)
			{
				fadeRenderer.gameObject.SetActive(false);
			}
		}
	}
}
