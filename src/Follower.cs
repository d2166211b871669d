/*
 * Keeps a static line of followers behind the bear, ordered by list position with followerIndex
 * mirroring that order. FollowBear joins a follower to the front or back of the line depending on
 * where the line's average x lies relative to the bear. It then swaps the bear and the follower,
 * turns everyone toward the walking direction and starts a per-frame update of the target x.
 * Target x only moves when the bear leaves a window around it, and the window width comes from the
 * summed spacings of the followers ahead or behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Follower : MonoBehaviour {
	/// <summary>
	/// Static, so it survives scene loads; GameController clears it in Start. ResetIndexes must
	/// follow any change so each followerIndex matches its list position.
	/// </summary>
	public static List<Follower> allFollowers = new List<Follower>();
	public bool following;
	public float spacing = 1.0f;
	public GameObject hintIconGO;
	/// <summary>
	/// Stays -1 until the follower joins the line.
	/// </summary>
	public int followerIndex = -1;
	public float targetXPosition;

	private Transform bearTransform;
	private Vector3 smoothVelocity = Vector3.zero;
	
	public static void ResetIndexes() {
		for (var i = 0; i < allFollowers.Count; i++) {
			allFollowers[i].followerIndex = i;
		}
	}
	
	private void Start() {
		bearTransform = Bear.Instance.transform;
	}

	public void FollowBear() {
		// Figure out where the middle of the line is
		var averageFollowerPosition = -999.0f;
		if (allFollowers.Count > 0) {
			averageFollowerPosition = 0.0f;
			for (var i = 0; i < allFollowers.Count; i++) {
				averageFollowerPosition += allFollowers[i].transform.position.x;
			}
			averageFollowerPosition /= allFollowers.Count;
		}

		// Add the new Follower
		if (averageFollowerPosition < bearTransform.position.x) {
			allFollowers.Add(this);
		} else {
			allFollowers.Insert(0, this);
		}
		ResetIndexes();
		
		// Have the bear jump over
		var jumpPos = transform.position;
		// The bear lands one unit toward -x from the follower on z 0, and the follower then steps
		// onto z 0 at its own x.
		jumpPos.x--;
		jumpPos.z = 0;
		bearTransform.position = jumpPos;
		
		// Have the new follower run to where the bear jumped from
		jumpPos = transform.position;
		jumpPos.z = 0;
		transform.position = jumpPos;
		
		// Turn the bear and the line towards the walking direction
		if (averageFollowerPosition < bearTransform.position.x) {
			// This compares against the bear's position after the jump, not the one used when
			// inserting.
			bearTransform.eulerAngles = Vector3.up * 90;
			for (var i = 0; i < allFollowers.Count; i++) {
				allFollowers[i].transform.eulerAngles = Vector3.up * 90;
				// Facing +x (yaw 90), each target sits behind the bear by that follower's forward
				// distance.
				allFollowers[i].targetXPosition = bearTransform.position.x - allFollowers[i].GetFwdFollowingDistace();
				Debug.Log("bearTransform.position: " + bearTransform.position);
				Debug.Log("allFollowers[i].targetXPosition: " + allFollowers[i].targetXPosition);
			}
		} else {
			bearTransform.eulerAngles = Vector3.up * -90;
			for (var i = 0; i < allFollowers.Count; i++) {
				allFollowers[i].transform.eulerAngles = Vector3.up * -90;
				// Facing -x, targets lie toward +x by each follower's back distance.
				allFollowers[i].targetXPosition = bearTransform.position.x + allFollowers[i].GetBackFollowingDistance();
			}
		}
		
		// Start lining the new follower up behind Bear
		StartCoroutine(UpdateTargetPositionCoroutine());
	}
	
	private IEnumerator UpdateTargetPositionCoroutine() {
		// Runs every frame for as long as the object's coroutines run; nothing here stops it.
		while (true) {
			UpdateTargetXPosition();
			yield return null;
		}
	}

	/// <summary>
	/// Dead zone example: with the bear at x 5, target 2 and fwdDist 2, 5 &gt; 4 so target becomes
	/// 3. At bear x 3.5 nothing changes.
	/// </summary>
	public float UpdateTargetXPosition() {
		var bearFwdDist = GetFwdFollowingDistace();
		var bearBackDist = GetBackFollowingDistance();

		if (bearTransform.position.x > targetXPosition + bearFwdDist) {
			targetXPosition = bearTransform.position.x - bearFwdDist;
		} else if (bearTransform.position.x < targetXPosition - bearBackDist) {
			targetXPosition = bearTransform.position.x + bearBackDist;
		}

		return targetXPosition;
	}

	private float GetFwdFollowingDistace() {
		// Bear.Spacing plus half its own spacing plus the spacing of every later follower.
		// Example: Bear.Spacing 1 and three followers of spacing 1 give 3.5 at index 0 and 1.5 at
		// index 2.
		var distance = Bear.Spacing + spacing * 0.5f;
		for (var i = followerIndex+1; i < allFollowers.Count; i++) {
			distance += allFollowers[i].spacing;
		}
		return distance;
	}

	public float GetBackFollowingDistance() {
		// Mirrors the forward sum using earlier followers; at index -1 the loop adds nothing.
		var distance = Bear.Spacing + spacing * 0.5f;
		for (var i = 0; i < followerIndex; i++) {
			distance += allFollowers[i].spacing;
		}
		return distance;
	}
}
