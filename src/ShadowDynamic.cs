using UnityEngine;

/// <summary>
/// A blob shadow that stays on the ground under refTransform: it follows its x and z and keeps the
/// height it started at.
/// </summary>
public class ShadowDynamic : MonoBehaviour
{
	public Transform refTransform;
	float groundHeight;

	void Start()
	{
		groundHeight = transform.position.y;
	}

	// LateUpdate, so the shadow sees where its reference ended up this frame.
	void LateUpdate()
	{
		if (refTransform == null)
		{
			return;
		}
		Vector3 pos = refTransform.position;
		pos.y = groundHeight;
		transform.position = pos;
	}
}
