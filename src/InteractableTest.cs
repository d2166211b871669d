/*
 * Test IInteractable component that just logs every pointer event from InputManager, along with
 * the touch position.
 */
using UnityEngine;

public class InteractableTest : MonoBehaviour, IInteractable {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnPointerDown(InputManager.MyTouch touch)
	{
		Debug.Log("OnPointerDown("+touch.position+")");
	}

	public void OnPointerDrag(InputManager.MyTouch touch)
	{
		Debug.Log("OnPointerDrag(" + touch.position + ")");
	}

	public void OnPointerUp(InputManager.MyTouch touch)
	{
		Debug.Log("OnPointerUp(" + touch.position + ")");
	}

	public void OnPointerUpAsButton(InputManager.MyTouch touch)
	{
		Debug.Log("OnPointerUpAsButton(" + touch.position + ")");
	}
}
