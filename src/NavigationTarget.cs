using UnityEngine;

/// <summary>
/// Marks an object the bear walks to when it is touched (BearNavState). With a targetTransform the
/// bear walks to that transform and stops stoppingDistance short of it; without one it walks to the
/// touched point.
/// </summary>
public class NavigationTarget : MonoBehaviour
{
	public Transform targetTransform;
	public float stoppingDistance = 1f;

	/// <summary>
	/// The floor (tag "Floor") and any object carrying a NavigationTarget are nav targets.
	/// </summary>
	public static bool IsNavTarget(GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		return go.tag == "Floor" || go.GetComponent<NavigationTarget>() != null;
	}
}
