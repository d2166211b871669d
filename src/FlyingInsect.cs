/*
 * Runs a one-shot flight for an insect that is started by calling Disturb. The insect plays a
 * random clip, rises and grows into view facing the bear, then bobs while making short horizontal
 * hops. It keeps hopping until it has made at least three hops and has a clear line to home, then
 * flies home, shrinks and destroys itself. flyCycles is the shared counter: FlyOut resets it and
 * each hop increments it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class FlyingInsect : MonoBehaviour {
	public float flightAltitude = 2.0f;
	public float flightSpeed = 1.0f;
	public float bobingFrequency = 1.0f;
	public float bobingMagnitude = 0.2f;

	public Transform home;
	public Transform bobingTransform;
	public AudioClip[] audioClips;
	public UnityEvent insectReturnedHome;

	/// <summary>
	/// Counts the hops since FlyOut, so the loop in FlyingSequence runs at least three hops before
	/// it checks the path home.
	/// </summary>
	private int flyCycles;

	private void Start() {}

	public void Disturb() {
		// Activated first because a coroutine cannot be started on an inactive GameObject.
		gameObject.SetActive(true);
		StartCoroutine(FlyingSequence());
	}

	private IEnumerator FlyingSequence() {
		MusicManager.Instance.PlayClip(
			audioClips[Random.Range(0, audioClips.Length)], 1.0f);
		// Starts the offset at +bobingMagnitude, which is where Bob's first half-cycle begins, so
		// bobbing starts without a jump.
		bobingTransform.localPosition = Vector3.up * bobingMagnitude;
		yield return StartCoroutine(FlyOut());
		// The IEnumerator is kept so the StopCoroutine call below stops this exact Bob instance.
		var bobCoroutine = Bob();
		StartCoroutine(bobCoroutine);

		yield return new WaitForSeconds(2);

		while (flyCycles < 3 || IsWayHomeObstructed()) {
			yield return StartCoroutine(FlySomewhereWithinRadius(2.0f));
			yield return new WaitForSeconds(2);
		}

		StopCoroutine(bobCoroutine);
		// Not yielded: FlyingSequence ends here and FlyBackHome carries on alone until it destroys
		// the object.
		StartCoroutine(FlyBackHome());
	}

	private bool IsWayHomeObstructed() {
		var ray = new Ray(transform.position,
			home.position - transform.position);
		// Stops 0.05 short of home, so colliders within that last span, such as the home point
		// itself, do not count as obstructions.
		var length = (home.position - transform.position).magnitude - 0.05f;
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, length);
	}

	/// <summary>
	/// Each half-cycle lasts 1/bobingFrequency seconds and dir flips each time. With frequency 1
	/// and magnitude 0.2, the offset goes from +0.2 to -0.2 in one second, then back. It loops
	/// until stopped.
	/// </summary>
	private IEnumerator Bob() {
		var time = 0.0f;
		var dir = -1;
		while (true) {
			time = 0.0f;
			dir *= -1;
			while (time < 1.0f / bobingFrequency) {
				time += Time.deltaTime;
				var t = Tween.QuadInOut(
					time, 0, 1, 1.0f / bobingFrequency);
				bobingTransform.localPosition = Vector3.Lerp(
					Vector3.up * bobingMagnitude * dir,
					Vector3.down * bobingMagnitude * dir, t);
				yield return null;
			}
		}
	}

	private IEnumerator FlyOut() {
		flyCycles = 0;

		var time = 0.0f;
		var duration = 1.0f;
		var startPos = transform.position;
		// Zeroing y makes the climb run from ground height up to flightAltitude.
		startPos.y = 0;

		transform.SetParent(null);
		LookingManager.Instance.mainObjectOfInterest = bobingTransform;
		transform.LookAt(Bear.Instance.transform);
		var euler = transform.eulerAngles;
		// Pitch is cleared so the insect turns toward the bear only around the vertical axis.
		euler.x = 0;
		transform.eulerAngles = euler;
		while (time < duration) {
			time += Time.deltaTime;
			// Doubling time makes the scale finish in the first half of the flight (0.5 s of 1 s),
			// while the climb eases over the whole second.
			var t = Tween.QuadOut(Mathf.Clamp(
				time * 2, 0, duration), 0, 1, duration);
			transform.localScale = Vector3.Lerp(
				Vector3.zero, Vector3.one, t);

			t = Tween.QuadInOut(time, 0, 1, duration);
			transform.position = Vector3.Lerp(
				startPos, startPos + Vector3.up * flightAltitude, t);
			yield return null;
		}
	}

	private IEnumerator FlySomewhereWithinRadius(float radius) {
		flyCycles++;
		var startPos = transform.position;
		// y is zeroed, so the hop is horizontal and no longer than radius. Duration is length /
		// flightSpeed, so a 1.5-unit hop at speed 1 takes 1.5 s.
		var changeInPos = Random.onUnitSphere * radius;
		changeInPos.y = 0;
		var time = 0.0f;
		var duration = changeInPos.magnitude / flightSpeed;
		transform.LookAt(startPos + changeInPos);
		while (time < duration) {
			time += Time.deltaTime;
			transform.position = Vector3.Lerp(
				startPos, startPos + changeInPos, time / duration);
			yield return null;
		}
	}

	private IEnumerator FlyBackHome() {
		var time = 0.0f;
		var startPos = transform.position;
		var startBobingTransformPos = bobingTransform.localPosition;
		// Home is reached at twice flightSpeed. For example, 4 units at speed 1 takes 2 s.
		var duration = (home.position-startPos).magnitude / (flightSpeed * 2);
		transform.LookAt(home);
		var euler = transform.eulerAngles;
		euler.x = 0;
		transform.eulerAngles = euler;
		while (time < duration) {
			time += Time.deltaTime;
			var t = Tween.QuadIn(time, 0, 1, duration);
			transform.position = Vector3.Lerp(startPos, home.position, t);
			// The bob offset eases to zero on the same t, so the insect ends exactly on the home
			// point.
			bobingTransform.localPosition = Vector3.Lerp(
				startBobingTransformPos, Vector3.zero, t);
			if (t > 0.9f) {
				// The last tenth of t is remapped to 0..1 for shrinking. For example, t 0.95 gives
				// 0.5, which is half scale.
				t -= 0.9f;
				t /= 0.1f;
				transform.localScale = Vector3.Lerp(
					Vector3.one, Vector3.zero, t);
			}

			yield return null;
		}

		insectReturnedHome.Invoke();

		// The look target is reset only if it still points at this insect, leaving any focus set
		// meanwhile in place.
		if (LookingManager.Instance.mainObjectOfInterest == bobingTransform) {
			LookingManager.Instance.Reset();
		}

		Destroy(gameObject);
	}
}
