/// <summary>
/// Receives the touches InputManager routes to the object whose collider the touch began on.
/// </summary>
public interface IInteractable
{
	void OnPointerDown(InputManager.MyTouch touch);
	void OnPointerDrag(InputManager.MyTouch touch);
	void OnPointerUp(InputManager.MyTouch touch);
	void OnPointerUpAsButton(InputManager.MyTouch touch);
}
