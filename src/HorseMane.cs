using UnityEngine;

/// <summary>
/// Horse mane. Prevenst horse mane to rotate.
/// </summary>
public class HorseMane : MonoBehaviour 
{
	public Transform[] maneSegs;
	
	Transform root;
	
	void Start()
	{
		root = transform.root;
	}
	
	void LateUpdate()
	{
		for(int i = 0; i < maneSegs.Length; i++)
		{
			maneSegs[i].eulerAngles = new Vector3(0f, root.eulerAngles.y, 0f);
		}
	}
}
