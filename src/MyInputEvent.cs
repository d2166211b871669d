/*
 * GenericInteractableObject forwards each IInteractable pointer callback to an
 * inspector-configured event carrying the touch, with OnPointerUpAsButton mapped to onClick.
 * MyInputEvent subclasses the generic UnityEvent so it can be serialized and edited.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]public class MyInputEvent : UnityEvent<InputManager.MyTouch> {}

public class GenericInteractableObject : MonoBehaviour, IInteractable {

	public MyInputEvent onPointerDown;
	public MyInputEvent onPointerDrag;
	public MyInputEvent onPointerUp;
	public MyInputEvent onClick;
	
	public void OnPointerDown(InputManager.MyTouch touch) {
		onPointerDown.Invoke(touch);
	}

	public void OnPointerDrag(InputManager.MyTouch touch) { 
		onPointerDrag.Invoke(touch); 
	}

	public void OnPointerUp(InputManager.MyTouch touch) {
		onPointerUp.Invoke(touch); 
	}

	public void OnPointerUpAsButton(InputManager.MyTouch touch) {
		onClick.Invoke(touch); 
	}
}
