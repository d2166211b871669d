// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the UI parts of the
// engine (Canvas, CanvasGroup, RectTransformUtility), as of Unity 5.x. Nothing is drawn or laid out:
// values the scripts set are kept and can be read back. A graphic's cross-fade sets its colour at
// once; a selectable transitions to its state when enabled and when its properties change. The event
// system presses a Button tapped on its graphic.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();

		/// <summary>The listeners at the time of the call: one added while invoking runs next time.</summary>
		internal Delegate[] Snapshot() { return calls.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke()
		{
			foreach (Delegate call in Snapshot()) ((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Snapshot()) ((UnityAction<T0>)call)(arg0);
		}
	}
}

namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
	}

	public class RectOffset
	{
		public int left;
		public int right;
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Whether the screen point falls inside the rect, seen through the camera; with no camera
		/// (an overlay canvas) a world position is in screen pixels.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float distance;
			if (!plane.Raycast(ray, out distance)) return false;
			Vector3 local = rect.InverseTransformPoint(ray.GetPoint(distance));
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		Color colorValue = Color.white;

		public virtual Color color { get { return colorValue; } set { colorValue = value; } }
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public bool raycastTarget = true;

		/// <summary>Goes straight to the target colour (keeping the alpha unless useAlpha).</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
		}
	}

	public class Image : Graphic
	{
		float fillAmountValue = 1;

		public Sprite sprite { get; set; }
		public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		string textValue = "";

		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1, 1, 1, 1),
					highlightedColor = new Color(245 / 255f, 245 / 255f, 245 / 255f, 1),
					pressedColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 1),
					disabledColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 128 / 255f),
					colorMultiplier = 1,
					fadeDuration = 0.1f,
				};
			}
		}
	}

	/// <summary>
	/// No pointer reaches it here, so its state is Normal, or Disabled when not interactable. It
	/// transitions (instantly) when enabled, and when interactable, colors, transition or
	/// targetGraphic change.
	/// </summary>
	public class Selectable : MonoBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		ColorBlock colorsValue = ColorBlock.defaultColorBlock;
		Transition transitionValue = Transition.ColorTint;
		Graphic targetGraphicValue;
		bool interactableValue = true;

		public ColorBlock colors { get { return colorsValue; } set { colorsValue = value; OnSetProperty(); } }
		public Transition transition { get { return transitionValue; } set { transitionValue = value; OnSetProperty(); } }
		public Graphic targetGraphic
		{
			get { return targetGraphicValue; }
			set { if (targetGraphicValue == value) return; targetGraphicValue = value; OnSetProperty(); }
		}
		public bool interactable
		{
			get { return interactableValue; }
			set { if (interactableValue == value) return; interactableValue = value; OnSetProperty(); }
		}

		public virtual bool IsInteractable() { return interactableValue; }

		protected virtual void Awake()
		{
			if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
		}

		protected virtual void OnEnable() { DoStateTransition(currentSelectionState, true); }

		protected SelectionState currentSelectionState
		{
			get { return isActiveAndEnabled && !IsInteractable() ? SelectionState.Disabled : SelectionState.Normal; }
		}

		void OnSetProperty() { DoStateTransition(currentSelectionState, false); }

		/// <summary>Tints the target graphic with the state's colour; the other transitions show nothing.</summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!gameObject.activeInHierarchy || transitionValue != Transition.ColorTint || targetGraphicValue == null) return;
			Color tint;
			switch (state)
			{
				case SelectionState.Highlighted: tint = colorsValue.highlightedColor; break;
				case SelectionState.Pressed: tint = colorsValue.pressedColor; break;
				case SelectionState.Disabled: tint = colorsValue.disabledColor; break;
				default: tint = colorsValue.normalColor; break;
			}
			targetGraphicValue.CrossFadeColor(tint * colorsValue.colorMultiplier, instant ? 0 : colorsValue.fadeDuration, true, true);
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float valueField;

		public float minValue { get; set; } = 0;
		public float maxValue { get; set; } = 1;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		/// <summary>Clamped to the range; a change calls onValueChanged.</summary>
		public float value
		{
			get { return valueField; }
			set
			{
				float clamped = Mathf.Clamp(value, minValue, maxValue);
				if (clamped == valueField) return;
				valueField = clamped;
				onValueChanged.Invoke(clamped);
			}
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}

	/// <summary>Keeps the scroll position it is given; nothing scrolls.</summary>
	public class ScrollRect : MonoBehaviour
	{
		public float horizontalNormalizedPosition { get; set; }
	}

	/// <summary>Keeps its spacing and padding; children are not arranged.</summary>
	public class HorizontalLayoutGroup : MonoBehaviour
	{
		public float spacing { get; set; }
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
	}

	/// <summary>
	/// The event system's part that the scripts rely on: a finger that goes down and comes up on the
	/// same topmost raycast-target graphic presses the interactable Button on it or its parents.
	/// </summary>
	internal static class EventSystem
	{
		static readonly Dictionary<int, Graphic> pressed = new Dictionary<int, Graphic>();

		/// <summary>Run by the frame before the scripts' Update.</summary>
		internal static void Step()
		{
			foreach (Touch touch in EngineHost.Touches.ToArray())
			{
				if (touch.phase == TouchPhase.Began) pressed[touch.fingerId] = TopGraphic(touch.position);
				if (touch.phase != TouchPhase.Ended || !pressed.TryGetValue(touch.fingerId, out Graphic down)) continue;
				pressed.Remove(touch.fingerId);
				Button button = down != null && down == TopGraphic(touch.position) ? down.GetComponentInParent<Button>() : null;
				if (button != null && button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
			}
		}

		/// <summary>The last drawn active raycast-target graphic under the point: later in the scene's
		/// order, and below its parent, is drawn on top.</summary>
		static Graphic TopGraphic(Vector2 screenPoint)
		{
			Graphic top = null;
			foreach (GameObject root in Engine.objects.Where(g => g.transform.parent == null).ToArray())
				foreach (Transform t in root.transform.Hierarchy())
					foreach (Graphic graphic in t.GetComponents<Graphic>())
						if (graphic.isActiveAndEnabled && graphic.raycastTarget && graphic.rectTransform != null
							&& RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, screenPoint, graphic.GetComponentInParent<Camera>()))
							top = graphic;
			return top;
		}
	}
}
