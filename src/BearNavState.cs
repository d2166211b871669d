/*
 * Moves the bear along navmesh paths after the player taps a navigation target. StatePatternBear
 * calls UpdateState each frame. It turns new touches into raycasts and picks a destination and
 * stopping distance. WalkToPoint then starts a NavigateToPoint coroutine. That coroutine moves the
 * transform directly by lerping between path corners; the agent only supplies the path. Every run
 * bumps a shared counter, so a newer walk makes any older run stop moving and skip its final
 * reset. EndState stops every coroutine on this component.
 */
using UnityEngine;
using System.Collections;

public class BearNavState : MonoBehaviour, IBearState
{

	NavMeshAgent navAgent;
	private Animator animator;
	/// <summary>
	/// The nav point identifier.
	/// Ignores all previous NavigateToPoint coroutines after NavigateToPoint is called again
	/// </summary>
	private int navigateToPointID = 0;

	public float walkingSpeed = 1.5f;
	public BearNavState(StatePatternBear statePatternBear) {
	}

	public void InitState()
	{
		Debug.Log("BearNavState inited");
		navAgent = GetComponent<NavMeshAgent>();
		animator = GetComponentInChildren<Animator>();
	}

	public void UpdateState()
	{
		if (InputManager.touchCount > 0)
		{
			for (int i = 0; i < InputManager.SupportedTouches; i++)
			{
				// Only touches that begin this frame and for which GetGraphicGOContainingScreenPos
				// returns null start a walk. Several such touches in one frame each start a walk,
				// and the last one wins.
				if (InputManager.touches[i].phase == TouchPhase.Began && InputManager.GetGraphicGOContainingScreenPos(InputManager.touches[i].position) == null)
				{
					Ray ray = Camera.main.ScreenPointToRay(InputManager.touches[i].position);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit) && NavigationTarget.IsNavTarget(hit.collider.gameObject))
					{

						LookingManager.Instance.Reset();

						// Floor hits walk to the hit point raised one unit, with stopping distance
						// 1. Other targets use their targetTransform and its stoppingDistance and
						// become the main object of interest. Without a targetTransform they fall
						// back to the floor behaviour.
						if (hit.collider.gameObject.tag == "Floor")
						{
							WalkToPoint(hit.point + Vector3.up, 1);
						}
						else
						{
							NavigationTarget navTarget = hit.collider.gameObject.GetComponent<NavigationTarget>();
							if (navTarget.targetTransform != null)
							{
								WalkToPoint(navTarget.targetTransform.position, navTarget.stoppingDistance);
								LookingManager.Instance.mainObjectOfInterest = navTarget.targetTransform;
							}
							else
							{
								WalkToPoint(hit.point + Vector3.up, 1);
							}
						}
					}

				}
			}
		}
	}


	public void EndState()
	{
		Debug.Log("BearNavState ended");
		StopAllCoroutines();
	}

	public void WalkToPoint(Vector3 targetPoint,float stoppingDistance = 1f)
	{
		StartCoroutine(NavigateToPoint(targetPoint, stoppingDistance));
	}


	/// <summary>
	/// Doing some nice movement with smooth acceleration and deceleration.
	/// Also keeping the specified distance from its target goal point. Therefore passing stopping distance parameter
	/// </summary>
	/// <param name="targetPoint">Target point.</param>
	/// <param name="stoppingDistance">Stopping distance.</param>
	IEnumerator NavigateToPoint(Vector3 targetPoint, float stoppingDistance = 1f)
	{
		navigateToPointID++;
		// The loops below compare this captured value with the shared counter, so they end as soon
		// as another call increments it.
		int internalID = navigateToPointID;
		LookingManager.Instance.PointOfInterest = targetPoint;
		NavMeshPath path = new NavMeshPath();
		// If the path has no corners, both loops are skipped and the bear just goes idle in the
		// final block.
		navAgent.CalculatePath(targetPoint,path);
		if (path.corners.Length > 0)
		{
			Cursor.Instance.SetPosition(path.corners[path.corners.Length-1]);
		}

		float remainingDist = Mathf.Infinity;
		float smoothDampVelocity = 0;

		// for each corner of navigation path
		for (int i = 1; i < path.corners.Length && navigateToPointID == internalID; i++)
		{

			Debug.DrawLine(path.corners[i-1],path.corners[i],Color.white,3.0f);

			// Each segment starts exactly on its first corner, so the partial last step of the
			// previous segment doesn't carry over.
			transform.position = path.corners[i-1];
			// calculate angle of the current corner

			Vector3 targetEulerAngles = Vector3.zero;
			// LookAt is used only to read the yaw toward the next corner. The old yaw is restored
			// right after, so the turn happens gradually through SmoothDampAngle in the loop.
			Vector3 bucketAngles = new Vector3(0,transform.eulerAngles.y,0);
			transform.LookAt(path.corners[i]);
			targetEulerAngles.y = transform.eulerAngles.y;
			transform.eulerAngles = bucketAngles;

			// lerp to current corner while smoothing out the angle transition
			float time = 0;
			// Segment time is length over speed. For example, a 3 unit segment at 1.5 takes 2
			// seconds.
			float duration = (path.corners[i]-path.corners[i-1]).magnitude / walkingSpeed;
			// remainingDist is a squared distance and is only updated on the last segment, so
			// earlier segments always run in full. With stoppingDistance 1 the walk ends once the
			// bear is within 1 unit of the final corner.
			while (time < duration && remainingDist > stoppingDistance*stoppingDistance && navigateToPointID == internalID)
			{
				transform.position = Vector3.Lerp(path.corners[i-1],path.corners[i],time / duration);
				transform.eulerAngles = new Vector3(0,Mathf.SmoothDampAngle(transform.eulerAngles.y,targetEulerAngles.y,ref smoothDampVelocity,0.2f),0);
				if (i == path.corners.Length - 1)
				{
					remainingDist = (transform.position - path.corners[i]).sqrMagnitude;
				}
				animator.SetFloat("speed", walkingSpeed);
				time += Time.deltaTime;
				yield return null;
			}

		}


		// Only the latest run resets the animation speed and the point of interest, and only while
		// the navigation state is still active.
		if (navigateToPointID == internalID && StatePatternBear.Instance.currentState is BearNavState)
		{
			animator.SetFloat("speed", 0f);
			LookingManager.Instance.PointOfInterest = Vector3.zero;
		}
	}

}
