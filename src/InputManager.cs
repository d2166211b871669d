using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Sits on the main camera and turns the device's touches into pointer calls on the IInteractable
/// each touch began on. A touch that begins over a UI graphic, or while input is off, reaches
/// nothing in the world.
/// </summary>
public class InputManager : MonoBehaviour
{
	/// <summary>
	/// A touch followed from the frame its finger goes down until it is lifted. The same object is
	/// updated every frame, so callers can keep it and poll it; once it has ended it never changes
	/// again, and the next finger gets a new one.
	/// </summary>
	public class MyTouch
	{
		public Vector2 position;
		/// <summary>
		/// Screen position where the touch began.
		/// </summary>
		public Vector2 initPos;
		/// <summary>
		/// World point the touch first hit (zero when it hit nothing in the world).
		/// </summary>
		public Vector3 initWorldPos;
		public float initTime;
		/// <summary>
		/// Seconds the finger has been down.
		/// </summary>
		public float tapDuration;
		public int tapCount;
		public TouchPhase phase;
		/// <summary>
		/// Screen distance the finger has moved along its way since the touch began.
		/// </summary>
		public float travelled;
	}

	public const int SupportedTouches = 5;

	/// <summary>
	/// Number of touches followed this frame, those ending this frame included.
	/// </summary>
	public static int touchCount;
	/// <summary>
	/// One slot per supported finger; a slot keeps its last touch, ended, until a new finger takes it.
	/// </summary>
	public static MyTouch[] touches = NewTouchSlots();

	static int[] fingerIds = new int[SupportedTouches];
	static IInteractable[] targets = new IInteractable[SupportedTouches];

	bool inputEnabled = true;

	void Awake()
	{
		touches = NewTouchSlots();
		fingerIds = new int[SupportedTouches];
		targets = new IInteractable[SupportedTouches];
		touchCount = 0;
	}

	static MyTouch[] NewTouchSlots()
	{
		MyTouch[] slots = new MyTouch[SupportedTouches];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = new MyTouch();
			slots[i].phase = TouchPhase.Ended;
		}
		return slots;
	}

	/// <summary>
	/// Sent to the main camera (SendMessage) by popups. Turning input off ends the touches in progress.
	/// </summary>
	void enableInput(bool enable)
	{
		inputEnabled = enable;
		if (!enable)
		{
			for (int i = 0; i < SupportedTouches; i++)
			{
				if (IsLive(touches[i]))
				{
					EndTouch(i, TouchPhase.Canceled, false);
				}
			}
			touchCount = 0;
		}
	}

	void Update()
	{
		touchCount = 0;
		if (!inputEnabled)
		{
			return;
		}

		bool[] seen = new bool[SupportedTouches];
		List<Touch> began = new List<Touch>();

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch deviceTouch = Input.GetTouch(i);
			if (deviceTouch.phase == TouchPhase.Began)
			{
				began.Add(deviceTouch);
				continue;
			}

			int slot = FindLiveSlot(deviceTouch.fingerId);
			if (slot < 0)
			{
				// A finger that went down while input was off, or past the supported count.
				continue;
			}
			seen[slot] = true;
			touchCount++;

			MyTouch touch = touches[slot];
			Follow(touch, deviceTouch);

			if (deviceTouch.phase == TouchPhase.Moved)
			{
				IInteractable target = GetTarget(slot);
				if (target != null)
				{
					target.OnPointerDrag(touch);
				}
			}
			else if (deviceTouch.phase == TouchPhase.Ended || deviceTouch.phase == TouchPhase.Canceled)
			{
				EndTouch(slot, deviceTouch.phase, deviceTouch.phase == TouchPhase.Ended);
			}
		}

		// A touch the device no longer reports is cancelled.
		for (int i = 0; i < SupportedTouches; i++)
		{
			if (!seen[i] && IsLive(touches[i]))
			{
				EndTouch(i, TouchPhase.Canceled, false);
			}
		}

		for (int i = 0; i < began.Count; i++)
		{
			BeginTouch(began[i]);
		}
	}

	void BeginTouch(Touch deviceTouch)
	{
		int slot = FindLiveSlot(deviceTouch.fingerId);
		if (slot >= 0)
		{
			EndTouch(slot, TouchPhase.Canceled, false);
		}
		slot = FindFreeSlot();
		if (slot < 0)
		{
			return;
		}

		// A new object for every finger, so whoever kept the last one sees it stay ended.
		MyTouch touch = new MyTouch();
		touch.position = deviceTouch.position;
		touch.initPos = deviceTouch.position;
		touch.initTime = Time.time;
		touch.tapDuration = 0;
		touch.tapCount = deviceTouch.tapCount;
		touch.phase = TouchPhase.Began;
		touch.travelled = 0;
		touches[slot] = touch;
		fingerIds[slot] = deviceTouch.fingerId;
		targets[slot] = null;
		touchCount++;

		if (GetGraphicGOContainingScreenPos(touch.position) != null)
		{
			return;
		}

		RaycastHit hit;
		if (RaycastWorld(touch.position, out hit))
		{
			touch.initWorldPos = hit.point;
			IInteractable target = FindInteractable(hit.collider.transform);
			targets[slot] = target;
			if (target != null)
			{
				target.OnPointerDown(touch);
			}
		}
	}

	void Follow(MyTouch touch, Touch deviceTouch)
	{
		touch.travelled += (deviceTouch.position - touch.position).magnitude;
		touch.position = deviceTouch.position;
		touch.tapDuration = Time.time - touch.initTime;
		touch.tapCount = deviceTouch.tapCount;
		touch.phase = deviceTouch.phase;
	}

	/// <summary>
	/// OnPointerUp goes to the touched object; OnPointerUpAsButton follows when the finger was
	/// lifted over that same object.
	/// </summary>
	void EndTouch(int slot, TouchPhase phase, bool lifted)
	{
		MyTouch touch = touches[slot];
		touch.phase = phase;
		touch.tapDuration = Time.time - touch.initTime;

		IInteractable target = GetTarget(slot);
		targets[slot] = null;
		if (target == null)
		{
			return;
		}
		target.OnPointerUp(touch);

		RaycastHit hit;
		if (lifted && GetTarget(target) != null && RaycastWorld(touch.position, out hit) && FindInteractable(hit.collider.transform) == target)
		{
			target.OnPointerUpAsButton(touch);
		}
	}

	static bool IsLive(MyTouch touch)
	{
		return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
	}

	int FindLiveSlot(int fingerId)
	{
		for (int i = 0; i < SupportedTouches; i++)
		{
			if (fingerIds[i] == fingerId && IsLive(touches[i]))
			{
				return i;
			}
		}
		return -1;
	}

	int FindFreeSlot()
	{
		for (int i = 0; i < SupportedTouches; i++)
		{
			if (!IsLive(touches[i]))
			{
				return i;
			}
		}
		return -1;
	}

	IInteractable GetTarget(int slot)
	{
		return GetTarget(targets[slot]);
	}

	/// <summary>
	/// Null once the target's object has been destroyed.
	/// </summary>
	static IInteractable GetTarget(IInteractable target)
	{
		MonoBehaviour behaviour = target as MonoBehaviour;
		if (behaviour == null)
		{
			return null;
		}
		return target;
	}

	static bool RaycastWorld(Vector2 screenPos, out RaycastHit hit)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			hit = new RaycastHit();
			return false;
		}
		Ray ray = cam.ScreenPointToRay(screenPos);
		return Physics.Raycast(ray, out hit);
	}

	/// <summary>
	/// The first IInteractable component on the object, else on its nearest parent that has one.
	/// </summary>
	static IInteractable FindInteractable(Transform t)
	{
		while (t != null)
		{
			MonoBehaviour[] behaviours = t.GetComponents<MonoBehaviour>();
			for (int i = 0; i < behaviours.Length; i++)
			{
				IInteractable interactable = behaviours[i] as IInteractable;
				if (interactable != null)
				{
					return interactable;
				}
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// The UI object whose graphic lies under the screen position: the first active, enabled graphic
	/// whose rect contains it. Null when there is none.
	/// </summary>
	public static GameObject GetGraphicGOContainingScreenPos(Vector2 screenPos)
	{
		Graphic[] graphics = FindObjectsOfType(typeof(Graphic)) as Graphic[];
		if (graphics == null)
		{
			return null;
		}
		for (int i = 0; i < graphics.Length; i++)
		{
			Graphic graphic = graphics[i];
			if (graphic == null || graphic.rectTransform == null || !graphic.enabled || !graphic.raycastTarget || !graphic.gameObject.activeInHierarchy)
			{
				continue;
			}
			// As the gates do: a canvas under a camera is seen through it, an overlay canvas
			// (no camera) is in screen pixels.
			Camera cam = graphic.GetComponentInParent<Camera>();
			if (RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, screenPos, cam))
			{
				return graphic.gameObject;
			}
		}
		return null;
	}
}
