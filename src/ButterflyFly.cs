/*
 * Flies a butterfly within a bounding box. Two endless coroutines swing pitch and yaw offsets back
 * and forth over randomized periods. Update combines those offsets with a base heading of plus or
 * minus 90 degrees, moves forward, and clamps y and z to the bounds. It damps the x movement and
 * turns the heading back when x leaves the bounds. Update also sets or clears the butterfly as the
 * bear's main object of interest, depending on distance and viewing angle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButterflyFly : MonoBehaviour
{
	public float speed = 2;

	public float changeDirFrequency = 1;

	private float dir = 90;

	/// <summary>
	/// Written by the gimbal coroutines and read by Update each frame.
	/// </summary>
	private float xGimbal;
	private float yGimbal;

	public Bounds flightBounds;

	/// <summary>
	/// The distance, in which the flying objects can get interesting for the bear
	/// </summary>
	public float bearInterestProximity = 3;

	public LookingManager bearLookingManager;

	private Vector3 angles = Vector3.zero;

	private float prevXPos;

	void OnDrawGizmos ()
	{
		DebugExtension.DrawBounds (flightBounds);
	}

	void Start ()
	{
		prevXPos = transform.position.x;
		StartCoroutine (AnimateXGimbal ());
		StartCoroutine (AnimateYGimbal ());
	}

	void Update ()
	{
		if (transform.position.x > flightBounds.max.x || transform.position.x < flightBounds.min.x)
		{
			// Heads back inward when past either x bound; x is not clamped, so the turn alone
			// brings the butterfly back.
			dir = transform.position.x > flightBounds.max.x ? -90 : 90;
		}

		angles.x = xGimbal;
		angles.y = yGimbal + dir;
		transform.eulerAngles = angles;

		transform.Translate (Vector3.forward * Time.deltaTime * speed);

		Vector3 clampedPos = transform.position;
		clampedPos.y = Mathf.Clamp (transform.position.y,flightBounds.min.y,flightBounds.max.y);
		clampedPos.z = Mathf.Clamp (transform.position.z,flightBounds.min.z,flightBounds.max.z);

		// Averaging with the previous x halves each frame's x step. For example, previous 2.0 and
		// moved to 2.2 gives 2.1.
		clampedPos.x = (clampedPos.x + prevXPos) * 0.5f;

		transform.position = clampedPos;
		prevXPos = clampedPos.x;

		// Compares squared distances, so with proximity 3 the butterfly must be within 3 units of
		// the head and within 75 degrees of its forward direction.
		if ((bearLookingManager.bearsHead.position - transform.position).sqrMagnitude < (bearInterestProximity * bearInterestProximity) && IsButterflyInFrontOf(bearLookingManager.bearsHead))
		{
			// The butterfly only claims the bear's attention when nothing else holds it.
			if (bearLookingManager.mainObjectOfInterest == null && bearLookingManager.mainObjectOfInterest != transform)
			{
				bearLookingManager.mainObjectOfInterest = transform;
			}
		}
		else if (bearLookingManager.mainObjectOfInterest == transform)
		{
			bearLookingManager.mainObjectOfInterest = null;
		}

	}

	IEnumerator AnimateXGimbal ()
	{
		float time = Time.deltaTime;

		while (true)
		{
			// Each cycle gets a random period within 0.3 seconds of changeDirFrequency. With 1,
			// that is 0.7 to 1.3 seconds.
			float frequency = Random.Range(changeDirFrequency - 0.3f, changeDirFrequency + 0.3f); 

			time = 0;
			while (time < frequency)
			{
				// The pitch offset eases from 35 toward -35 and back, using start and change
				// values of 35 and -70, then -35 and 70.
				xGimbal = Tween.QuadInOut(time, 35, -70, frequency);
				time += Time.deltaTime;
				yield return null;
			}
			time = 0;
			while (time < frequency)
			{
				xGimbal = Tween.QuadInOut(time, -35, 70, frequency);
				time += Time.deltaTime;
				yield return null;
			}
		}
	}
	IEnumerator AnimateYGimbal ()
	{
		float time = Time.deltaTime;

		while (true)
		{
			float frequency = Random.Range(changeDirFrequency - 0.3f, changeDirFrequency + 0.3f);
			time = 0;

			while (time < frequency)
			{
				// The yaw offset works the same way with a range of plus or minus 45 degrees.
				yGimbal = Tween.QuadInOut(time, 45, -90, frequency);
				time += Time.deltaTime;
				yield return null;
			}
			time = 0;
			while (time < frequency)
			{
				yGimbal = Tween.QuadInOut(time, -45, 90, frequency);
				time += Time.deltaTime;
				yield return null;
			}
		}
	}

	bool IsButterflyInFrontOf(Transform refTransform)
	{
		Vector3 headForward = refTransform.forward;
		Vector3 targetDir = transform.position - refTransform.position;
		return Vector3.Angle(headForward, targetDir) < 75;
	}
}
