// Stand-in for the Unity engine's core: objects, components and their lifecycle, coroutines, time,
// input and the device, player prefs, resources and scene loading. Nothing is drawn. EngineHost is
// the host part: the start and the tests use it to do the engine's job (step frames, set the device).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	public class Object
	{
		static int nextInstanceID;
		int instanceID;
		internal bool destroyed;
		internal string objectName;

		public Object() { instanceID = ++nextInstanceID; }

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { if (instanceID == 0) instanceID = ++nextInstanceID; return instanceID; }
		public override int GetHashCode() { return GetInstanceID(); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>The copy Instantiate makes of an object that is not a GameObject or component.</summary>
		internal virtual Object Clone()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceID = ++nextInstanceID;
			return copy;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0) Engine.timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
			else if (!Engine.pendingDestroys.Contains(obj)) Engine.pendingDestroys.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Unity ignores DontDestroyOnLoad on an object that has a parent and only warns, but
			// this stub marks that object's root as kept instead.
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent, false); }
		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Engine.Instantiate(original, parent, worldPositionStays); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Engine.Instantiate(original, null, false);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool keptOnLoad;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transformComponent = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transformComponent.owner = this;
			this.components.Add(transformComponent);
			Engine.objects.Add(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformComponent; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfFlag || isAsset) return false;
				Transform parent = transformComponent.parentTransform;
				return parent == null ? Engine.objects.Contains(this) : parent.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.UpdateActivation(this);
		}
		public bool CompareTag(string tag) { return this.tag == tag; }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(transformComponent is RectTransform)) transformComponent.BecomeRect();
				return transformComponent;
			}
			Component c;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				c = (Component)Activator.CreateInstance(type, true);
			else
				c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.owner = this;
			Engine.FillSerializedFields(c);
			components.Add(c);
			Engine.UpdateActivation(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return Engine.Typed(components.Where(c => type.IsInstanceOfType(c)), type); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return transform.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return transform.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.SendMessage(new[] { this }, methodName, value, options);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.SendMessage(transform.Hierarchy().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToArray(), methodName, value, options);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub. Unity throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, isOn, started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transformComponent; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Engine.Typed(transform.Hierarchy().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components).Where(c => type.IsInstanceOfType(c)), type);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).OfType<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool disabled;
		public bool enabled
		{
			get { return !disabled; }
			set { if (disabled == !value) return; disabled = !value; Engine.UpdateActivation(owner); }
		}
		public bool isActiveAndEnabled { get { return !disabled && owner.activeInHierarchy; } }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object waitingFor;
		internal float resumeAt;
		internal int steppedFrame = -1;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }

	}

	public static class Time
	{
		internal static float scaledTime, realTime, fixedTime;
		internal static bool inFixedStep;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return inFixedStep ? fixedTime : scaledTime; } }
		/// <summary>
		/// In this stub, deltaTime outside the fixed step is always the host's FrameStep times
		/// timeScale. Unity uses the measured time of the last frame, which varies.
		/// </summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : EngineHost.FrameStep * timeScale; } }
		public static float realtimeSinceStartup { get { return realTime; } }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = (kind == null ? "" : kind + ": ") + message;
			EngineHost.Logs.Add(line);
			if (kind == "Error") EngineHost.Errors.Add(line);
			if (EngineHost.PrintLog) Console.WriteLine(line);
		}
		public static void Log(object message) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Error", exception); }
		/// <summary>
		/// Draws nothing in this stub. Unity shows the line in the Scene view for the given
		/// duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0) { }
		public static void Break() { }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return EngineHost.Touches.Count; } }
		public static Touch GetTouch(int index) { return EngineHost.Touches[index]; }
		public static Vector3 mousePosition { get { return EngineHost.Touches.Count > 0 ? (Vector3)EngineHost.Touches[0].position : Engine.lastMousePosition; } }
		public static bool GetMouseButton(int button) { return button < EngineHost.Touches.Count; }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.KeysDown.Contains(key); }
		public static Vector3 acceleration { get { return EngineHost.Acceleration; } }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static float dpi { get { return EngineHost.Dpi; } }
	}

	public static class Application
	{
		/// <summary>
		/// The stub never reads this value, because frames advance only when the host steps them.
		/// Unity uses it to cap the frame rate.
		/// </summary>
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
		public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
		public static string persistentDataPath
		{
			get
			{
				// The first read creates a fresh temporary folder, and a host Reset drops it.
				// Unity gives a fixed folder for the app that keeps its files between runs.
				if (EngineHost.PersistentDataPath == null)
					EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("persistent").FullName;
				return EngineHost.PersistentDataPath;
			}
		}
		/// <summary>
		/// Only logs the address and adds it to the host's list. Unity opens it in the device's
		/// browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); EngineHost.OpenedUrls.Add(url); }
		/// <summary>
		/// Only logs the call and sets the host's flag. Unity closes the player, though it ignores
		/// the call in the editor.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); EngineHost.Quit = true; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// In this stub, prefs live only in this in-memory dictionary and are gone when the process
		/// ends or the host resets. Unity writes them to device storage.
		/// </summary>
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
		public static Object Load(string path, Type systemTypeInstance)
		{
			string folder = Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesPath, path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			string name = Path.GetFileNameWithoutExtension(file);
			if (TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
			{
				TextAsset asset = new TextAsset(File.ReadAllText(file));
				asset.name = name;
				return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			}
			// Placeholder art: a blank texture of the PNG's size.
			byte[] header = File.ReadAllBytes(file);
			int width = header.Length >= 24 ? (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19] : 1;
			int height = header.Length >= 24 ? (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23] : 1;
			Texture2D texture = new Texture2D(width, height);
			texture.name = name;
			if (systemTypeInstance == typeof(Sprite))
			{
				Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
				sprite.name = name;
				return sprite;
			}
			return systemTypeInstance.IsInstanceOfType(texture) ? texture : null;
		}
	}

	/// <summary>The host part: what the start and the tests use to do the engine's job.</summary>
	public static class EngineHost
	{
		public static float FrameStep = 1f / 60f;
		public static int ScreenWidth = 1024, ScreenHeight = 768;
		public static float Dpi = 132;
		public static List<Touch> Touches = new List<Touch>();
		public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static Vector3 Acceleration = new Vector3(0, 0, -1);
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string PersistentDataPath;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static List<string> OpenedUrls = new List<string>();
		public static bool Quit;
		/// <summary>The microphone's signal at t seconds after Microphone.Start; null is silence.</summary>
		public static Func<float, float> MicrophoneSamples;
		public static bool MicrophoneFails;
		public static bool PrintLog = true;
		public static List<string> Logs = new List<string>();
		public static List<string> Errors = new List<string>();
		internal static Dictionary<string, Action> levels = new Dictionary<string, Action>();

		/// <summary>Destroys every object and puts time, device, prefs and logs back as at start-up.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Engine.objects.ToArray()) Engine.DestroyNow(go);
			Engine.objects.Clear();
			Engine.coroutines.Clear();
			Engine.pendingDestroys.Clear();
			Engine.timedDestroys.Clear();
			Engine.pendingLevel = null;
			levels.Clear();
			Time.scaledTime = Time.realTime = Time.fixedTime = 0;
			Engine.lastTapTime = -1;
			Engine.lastTapCount = 0;
			Time.timeScale = 1;
			Time.frameCount = 0;
			Random.InitState(0);
			Touches.Clear();
			KeysDown.Clear();
			OpenedUrls.Clear();
			Logs.Clear();
			Errors.Clear();
			PlayerPrefs.values.Clear();
			Quit = false;
			MicrophoneSamples = null;
			MicrophoneFails = false;
			PersistentDataPath = null;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			SystemLanguage = SystemLanguage.English;
			ScreenWidth = 1024;
			ScreenHeight = 768;
			Dpi = 132;
		}

		/// <summary>Takes an object out of the scene as a prefab: nothing runs on it; its clones are live.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.isAsset = true;
			Engine.UpdateActivation(go);
			return go;
		}

		public static void RegisterLevel(string name, Action build) { levels[name] = build; }

		/// <summary>Runs one frame of FrameStep seconds, then ends lifted fingers and clears the keys.</summary>
		public static void Step()
		{
			Engine.Frame();
			for (int i = Touches.Count - 1; i >= 0; i--)
			{
				Touch t = Touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { Engine.lastMousePosition = t.position; Touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				Touches[i] = t;
			}
			KeysDown.Clear();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
			for (int i = 0; i < frames; i++) Step();
		}

		public static void TouchDown(int fingerId, Vector2 position)
		{
			int taps = Time.realTime - Engine.lastTapTime < 0.3f ? Engine.lastTapCount + 1 : 1;
			Touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began, tapCount = taps });
		}
		public static void TouchMove(int fingerId, Vector2 position)
		{
			int i = Touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = Touches[i];
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			touch.phase = TouchPhase.Moved;
			Touches[i] = touch;
		}
		public static void TouchUp(int fingerId)
		{
			int i = Touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = Touches[i];
			touch.phase = TouchPhase.Ended;
			Touches[i] = touch;
			Engine.lastTapTime = Time.realTime;
			Engine.lastTapCount = touch.tapCount;
		}
	}

	/// <summary>The engine's loop and object bookkeeping.</summary>
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroys = new List<Object>();
		internal static List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static string pendingLevel;
		internal static float lastTapTime = -1;
		internal static int lastTapCount;
		internal static Vector3 lastMousePosition;
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsAbstract);
			return methods[(type, name, parameters)] = found;
		}

		internal static void Call(Component c, string message)
		{
			MethodInfo m = FindMethod(c.GetType(), message, 0);
			if (m == null) return;
			object result = Invoke(m, c, null);
			if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static Component[] Typed(IEnumerable<Component> components, Type type)
		{
			Component[] list = components.ToArray();
			if (!typeof(Component).IsAssignableFrom(type)) return list;
			Array array = Array.CreateInstance(type, list.Length);
			Array.Copy(list, array, list.Length);
			return (Component[])array;
		}

		/// <summary>Brings each script of the hierarchy in line with whether it is now active and enabled.</summary>
		internal static void UpdateActivation(GameObject root)
		{
			foreach (Transform t in root.transform.Hierarchy().ToArray())
			{
				GameObject go = t.gameObject;
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || c.destroyed || go.destroyed) continue;
					if (active && !c.awoken) { c.awoken = true; Call(c, "Awake"); active = go.activeInHierarchy; }
					bool on = active && mb.enabled && !c.destroyed;
					if (on && !c.isOn) { c.isOn = true; Call(c, "OnEnable"); }
					else if (!on && c.isOn) { c.isOn = false; Call(c, "OnDisable"); }
					if (!active) StopCoroutines(r => r.owner == mb);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.Where(c => match(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c)
		{
			c.steppedFrame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done) { c.done = true; coroutines.Remove(c); return; }
			c.waitingFor = c.routine.Current;
			if (c.waitingFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitingFor;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt - 0.00001f;
			if (w is Coroutine other) return other.done;
			if (w is WWW www) return www.isDone;
			return true;
		}

		internal static void Frame()
		{
			Time.frameCount++;
			Time.realTime += EngineHost.FrameStep;
			Time.scaledTime += EngineHost.FrameStep * Time.timeScale;
			RunStarts();
			Time.inFixedStep = true;
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.scaledTime + 0.00001f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Time.inFixedStep = false;
			RunStarts();
			UI.EventSystem.Step();
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.steppedFrame != Time.frameCount && c.owner && Ready(c)) Advance(c);
			Broadcast("LateUpdate");
			Physics.CheckTriggers();
			foreach (KeyValuePair<float, Object> d in timedDestroys.Where(d => d.Key <= Time.time).ToArray())
			{
				timedDestroys.Remove(d);
				pendingDestroys.Add(d.Value);
			}
			while (pendingDestroys.Count > 0)
			{
				Object o = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				DestroyNow(o);
			}
			if (pendingLevel != null) LoadLevel();
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return objects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Running())
				if (mb.isOn && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Running())
				if (mb.isOn && mb.started && !mb.destroyed) Call(mb, message);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				// Every enabled script of the object and its children is disabled while all still exist;
				// then all are destroyed.
				Component[] all = go.transform.Hierarchy().Reverse().SelectMany(t => t.gameObject.components).ToArray();
				foreach (Component c in all) if (c.isOn) { c.isOn = false; Call(c, "OnDisable"); }
				foreach (Component c in all) DestroyComponent(c);
				go.transform.SetParent(null, false);
				foreach (Transform t in go.transform.Hierarchy().ToArray()) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
			}
			else if (o is Component comp)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.isOn) { c.isOn = false; Call(c, "OnDisable"); }
			if (c.awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour mb) StopCoroutines(r => r.owner == mb);
			c.destroyed = true;
		}

		static void LoadLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.Where(g => g.transform.parentTransform == null && !g.keptOnLoad && !g.isAsset).ToArray()) DestroyNow(go);
			if (EngineHost.levels.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
		}

		internal static void SendMessage(GameObject[] targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour)) continue;
					MethodInfo m = FindMethod(c.GetType(), methodName, 1);
					if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
					{
						received = true;
						Invoke(m, c, new[] { value });
						continue;
					}
					m = FindMethod(c.GetType(), methodName, 0);
					if (m == null) continue;
					received = true;
					object result = Invoke(m, c, null);
					if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (original is GameObject || original is Component)
			{
				GameObject source = original as GameObject ?? ((Component)original).gameObject;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject copy = CloneHierarchy(source, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Value is Component c) Remap(c, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
				if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				UpdateActivation(copy);
				return map[original];
			}
			return original.Clone();
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = (GameObject)source.Clone();
			copy.isAsset = false;
			copy.keptOnLoad = false;
			copy.components = new List<Component>();
			map[source] = copy;
			foreach (Component c in source.components)
			{
				Component cc = (Component)c.Clone();
				cc.owner = copy;
				cc.awoken = cc.isOn = cc.started = false;
				copy.components.Add(cc);
				map[c] = cc;
				if (c == source.transformComponent)
				{
					copy.transformComponent = (Transform)cc;
					copy.transformComponent.children = new List<Transform>();
					copy.transformComponent.parentTransform = null;
				}
			}
			objects.Add(copy);
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = list.ToArray();
		}

		/// <summary>As the engine's serializer does, a script's serialized field of a string, array, list or
		/// serializable class is never null.</summary>
		internal static void FillSerializedFields(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Engine).Assembly || f.IsNotSerialized || f.GetValue(c) != null) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (!typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable && !t.IsAbstract
					&& t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		/// <summary>Points the clone's references at the clone's own parts, as the engine's serializer does.</summary>
		static void Remap(object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object value = f.GetValue(target);
				object mapped = RemapValue(value, map);
				if (!ReferenceEquals(mapped, value)) f.SetValue(target, mapped);
			}
		}

		static object RemapValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array array && !array.GetType().GetElementType().IsPrimitive)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(RemapValue(item, map));
				return copy;
			}
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
					result = Delegate.Combine(result, part.Target is Object t && map.TryGetValue(t, out Object nt)
						? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part);
				return result;
			}
			Type type = value.GetType();
			if (!type.IsValueType && type != typeof(string) && type.Assembly != typeof(object).Assembly && (type.IsSerializable || type.Assembly == typeof(Engine).Assembly))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				Remap(copy, map);
				return copy;
			}
			return value;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame: the level's objects go, and the host's builder makes it again.</summary>
		public static void LoadScene(string sceneName) { Engine.pendingLevel = sceneName; }
	}
}
