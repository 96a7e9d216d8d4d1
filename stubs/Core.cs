// Stand-in for UnityEngine's object model and frame loop (Unity is the host and is not rebuilt here):
// objects, components, transforms, messages, coroutines, time, input, screen and levels, plus the
// host-side class StandIn through which the example and the tests play the engine's and editor's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.go != null ? c.go.name : objectName; }
			set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value; }
		}

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object exists) { return Alive(exists); }
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b)) return Alive(a) == Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : ReferenceEquals(other, null) && !Alive(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) StandIn.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.transform.root.go.keep = true;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return StandIn.Copy(original, position, rotation); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<Object> found = typeof(GameObject).IsAssignableFrom(type)
				? StandIn.scene.Where(g => g.activeSelf).Cast<Object>()
				: StandIn.Active<Component>().Where(type.IsInstanceOfType).Cast<Object>();
			List<Object> list = found.ToList();
			Array array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
			return (Object[])array;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return (T)(object)go.GetComponent(typeof(T)); }
		public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			var targets = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parentTransform) targets.Add(t.go);
			StandIn.Deliver(targets, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			StandIn.Deliver(go.SelfAndActiveDescendants().ToList(), methodName, parameter, options);
		}

		internal virtual void StandInFixedUpdate(float dt) { }
		internal virtual void StandInUpdate(float dt) { }
		internal virtual void StandInCopied() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && mb.awoken && go.activeSelf && !go.prefab) StandIn.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine waitFor;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { routine = routine };
			coroutines.Add(co);
			StandIn.Advance(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = StandIn.Call(this, methodName, value, value != null, false);
			return result is IEnumerator e ? StartCoroutine(e) : null;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true, keep, prefab;

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			StandIn.scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				if (prefab || destroyed) return;
				foreach (var mb in components.OfType<MonoBehaviour>().ToList())
				{
					if (value) StandIn.Wake(mb);
					else if (mb.enabled && mb.awoken) StandIn.Call(mb, "OnDisable");
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToList()) child.go.SetActiveRecursively(state);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			if (c is MonoBehaviour) StandIn.Deserialize(c);
			Attach(c);
			if (c is MonoBehaviour mb && activeSelf && !prefab) StandIn.Wake(mb);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public Component GetComponentInChildren(Type type) { return SelfAndActiveDescendants().Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
		public Component[] GetComponentsInChildren(Type type)
		{
			var list = SelfAndActiveDescendants().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToList();
			Array array = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
			return (Component[])array;
		}

		internal IEnumerable<GameObject> SelfAndActiveDescendants()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
				if (child.go.activeSelf)
					foreach (GameObject g in child.go.SelfAndActiveDescendants()) yield return g;
		}

		internal void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			StandIn.Deliver(new List<GameObject> { this }, methodName, value, options);
		}

		/// <summary>
		/// Any tag string works here, and an unmatched one gives null; Unity raises an exception
		/// for a tag not defined in its tag manager.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return StandIn.scene.Where(g => g.activeSelf && g.tag == tag).ToArray(); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void DetachChildren() { foreach (Transform child in children.ToList()) child.parent = null; }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		/// <summary>
		/// Only rotation and offset are applied, as this transform has no scale; Unity's
		/// TransformPoint also applies the transform's scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 position) { return this.position + rotation * position; }

		public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }
		public void LookAt(Transform target)
		{
			Vector3 dir = target.position - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, new Vector3(0, 1, 0));
		}
		public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Input
	{
		internal static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKey(string name) { return held.Contains(name); }
		/// <summary>
		/// Buttons are plain names in the same held set as keys; Unity maps a button to keys
		/// through the input manager and raises an error for one not defined there.
		/// </summary>
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
		/// <summary>
		/// An axis never set gives 0; Unity raises an error for an axis not defined in the input
		/// manager.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static Vector3 mousePosition { get; internal set; }
		public static bool anyKeyDown { get { return down.Count > 0; } }
	}

	public static class Screen
	{
		public static bool lockCursor { get; set; }
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= StandIn.levels.Count) Debug.LogError("Level " + index + " couldn't be loaded");
			else StandIn.RequestLevel(index);
		}
		public static void LoadLevel(string name) { LoadLevel(StandIn.levels.FindIndex(l => l.Key == name)); }
		public static float GetStreamProgressForLevel(string levelName) { return CanStreamedLevelBeLoaded(levelName) ? 1 : 0; }
		public static bool CanStreamedLevelBeLoaded(string levelName) { return StandIn.levels.Any(l => l.Key == levelName); }
	}

	public static class Debug
	{
		public static void LogError(object message) { StandIn.Errors.Add("" + message); Console.Error.WriteLine(message); }
		/// <summary>
		/// Both methods draw nothing here; Unity shows these lines in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	/// <summary>The host's side: what Unity's player and editor do around the scripts.</summary>
	public static class StandIn
	{
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static int pendingLevel = -1;
		static bool inStep;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>Texts drawn by GUI.Label / GUILayout.Label in the last OnGUI pass.</summary>
		public static List<string> Labels { get; } = new List<string>();
		/// <summary>Every AudioClip played, in order.</summary>
		public static List<AudioClip> ClipsPlayed { get; } = new List<AudioClip>();
		/// <summary>Debug.LogError messages and exceptions thrown by scripts (Unity logs them and goes on).</summary>
		public static List<string> Errors { get; } = new List<string>();

		internal static void LogLabel(string text) { Labels.Add(text); }
		internal static void LogClip(AudioClip clip) { ClipsPlayed.Add(clip); }

		public static void Reset(int seed = 0)
		{
			foreach (GameObject g in scene.ToList()) Remove(g);
			scene.Clear();
			destroyQueue.Clear();
			levels.Clear();
			pendingLevel = -1;
			Time.deltaTime = Time.time = Time.timeSinceLevelLoad = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Input.held.Clear(); Input.down.Clear(); Input.up.Clear(); Input.axes.Clear();
			Input.mousePosition = Vector3.zero;
			Screen.lockCursor = false;
			Screen.width = 1024; Screen.height = 768;
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Labels.Clear(); ClipsPlayed.Clear(); Errors.Clear();
			Random.StandInReset(seed);
			RenderSettings.StandInReset();
		}

		// Input held from now on, as a player would: keys ("space", "escape", "1") and buttons ("Fire1", "Jump") alike.
		public static void Hold(string name) { if (Input.held.Add(name)) Input.down.Add(name); }
		public static void Release(string name) { if (Input.held.Remove(name)) Input.up.Add(name); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }

		/// <summary>Marks an object (with its children) as a prefab: an asset, out of the scene, only Instantiate's original.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (GameObject g in go.SelfAndAllDescendants()) { g.prefab = true; scene.Remove(g); }
			return go;
		}

		/// <summary>Adds a level to the build settings; its builder makes the level's objects when it is loaded.</summary>
		public static void AddLevel(string name, Action builder = null) { levels.Add(new KeyValuePair<string, Action>(name, builder)); }

		public static void Run(float seconds, float deltaTime = 0.02f)
		{
			for (float t = 0; t < seconds - 1e-5f; t += deltaTime) Step(deltaTime);
		}

		public static void Step(float deltaTime = 0.02f)
		{
			inStep = true;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Time.frameCount++;
			float dt = Time.deltaTime;
			List<MonoBehaviour> live = Active<MonoBehaviour>().ToList();
			foreach (MonoBehaviour mb in live)
				if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
			// FixedUpdate runs exactly once per Step with the frame's deltaTime, even when
			// timeScale is 0; Unity runs it zero or more times per frame at its fixed time step,
			// and not at all while time is stopped.
			foreach (MonoBehaviour mb in live) if (Runs(mb) && mb.started) Call(mb, "FixedUpdate");
			foreach (Component c in Active<Component>().ToList()) c.StandInFixedUpdate(dt);
			foreach (MonoBehaviour mb in live) if (Runs(mb) && mb.started) Call(mb, "Update");
			// live holds only objects active at the start of the frame, so a deactivated object's
			// coroutines are just skipped here and resume once it is active again; Unity stops
			// them for good when the object is deactivated.
			foreach (MonoBehaviour mb in live)
			{
				foreach (var inv in mb.invokes.Where(i => i.Value <= Time.time).ToList())
				{
					mb.invokes.Remove(inv);
					if (Alive(mb)) Call(mb, inv.Key);
				}
				foreach (Coroutine co in mb.coroutines.ToList())
					if (Alive(mb) && !co.done && Ready(co)) Advance(co);
				mb.coroutines.RemoveAll(co => co.done);
			}
			foreach (MonoBehaviour mb in live) if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
			foreach (Component c in Active<Component>().ToList()) c.StandInUpdate(dt);
			Labels.Clear();
			// OnGUI is called once per Step, so Labels holds a single pass; Unity calls OnGUI
			// several times a frame, once for each GUI event.
			foreach (MonoBehaviour mb in Active<MonoBehaviour>().ToList()) if (Runs(mb) && mb.started) Call(mb, "OnGUI");
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				Remove(d.Key);
			}
			inStep = false;
			if (pendingLevel >= 0) LoadPendingLevel();
			Input.down.Clear();
			Input.up.Clear();
		}

		internal static void RequestLevel(int index)
		{
			pendingLevel = index;
			if (!inStep) LoadPendingLevel();
		}

		static void LoadPendingLevel()
		{
			int index = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject g in scene.Where(g => g.transform.parentTransform == null && !g.keep).ToList()) Remove(g);
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			Time.timeSinceLevelLoad = 0;
			levels[index].Value?.Invoke();
		}

		static bool Alive(Object o) { return o; }
		static bool Runs(MonoBehaviour mb) { return Alive(mb) && mb.enabled && mb.go.activeSelf; }

		internal static IEnumerable<T> Active<T>()
		{
			foreach (GameObject g in scene.ToList())
				if (g.activeSelf && !g.destroyed)
					foreach (Component c in g.components.ToList())
						if (c is T t && !c.destroyed) yield return t;
		}

		internal static IEnumerable<GameObject> SelfAndAllDescendants(this GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject g in child.go.SelfAndAllDescendants()) yield return g;
		}

		/// <summary>
		/// Removal only marks objects destroyed and calls no script method; Unity calls OnDisable
		/// and OnDestroy on the scripts of a destroyed object.
		/// </summary>
		internal static void Remove(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.SelfAndAllDescendants().ToList())
				{
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
					scene.Remove(g);
				}
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			obj.destroyed = true;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && Alive(mb)) Call(mb, "OnEnable");
		}

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				var candidates = t.GetMethods(flags | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToList();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
			}
			return methods[key] = found;
		}

		internal static object Call(MonoBehaviour mb, string name) { return Call(mb, name, null, false, true); }

		// Calls a script's method by name as Unity does (public or not); a method returning IEnumerator runs as a coroutine,
		// except the frame callbacks, which Unity refuses to run as coroutines.
		internal static object Call(MonoBehaviour mb, string name, object arg, bool withArg, bool startCoroutine)
		{
			MethodInfo m = Find(mb.GetType(), name, withArg);
			if (m == null) return null;
			if (m.ReturnType == typeof(IEnumerator) && (name == "Update" || name == "FixedUpdate" || name == "LateUpdate" || name == "OnGUI"))
			{
				Debug.LogError(mb.GetType().Name + ": " + name + "() can not be a coroutine.");
				return null;
			}
			var pars = m.GetParameters();
			object[] args = new object[0];
			if (pars.Length == 1)
			{
				Type pt = pars[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
				args = new[] { arg };
			}
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator e && startCoroutine) { mb.StartCoroutine(e); return null; }
				return result;
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogError(mb.GetType().Name + "." + name + ": " + ex.InnerException);
				return null;
			}
		}

		internal static void Deliver(List<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in targets)
			{
				if (!g.activeSelf || g.destroyed) continue;
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (Find(mb.GetType(), methodName, value != null) == null || !Alive(mb)) continue;
					received = true;
					if (!mb.awoken) Wake(mb);
					Call(mb, methodName, value, value != null, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Ready(Coroutine co)
		{
			if (co.waitFor != null) return co.waitFor.done;
			return Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime;
		}

		// Runs a coroutine to its next yield and notes what it waits for.
		internal static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception ex) { Debug.LogError("Coroutine: " + ex); more = false; }
			if (!more) { co.done = true; return; }
			object current = co.routine.Current;
			co.waitFor = current as Coroutine;
			co.resumeFrame = Time.frameCount + 1;
			co.resumeTime = current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		// Instantiate: a deep copy of the object's hierarchy, references inside it pointed at the copies.
		internal static Object Copy(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.go;
			// An original that is neither a GameObject nor a Component comes back uncopied;
			// Unity's Instantiate returns a new copy of any Object.
			if (source == null) return original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			foreach (Component c in map.Values.OfType<Component>()) Remap(c, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (GameObject g in copy.SelfAndAllDescendants().ToList())
				if (g.activeSelf)
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = (GameObject)source.CloneObject();
			copy.name = map.Count == 0 ? source.name + "(Clone)" : source.name;
			copy.destroyed = false;
			copy.prefab = false;
			copy.keep = false;
			copy.components = new List<Component>();
			map[source] = copy;
			foreach (Component c in source.components)
			{
				// MemberwiseClone makes shallow copies, so a List or a serializable class object
				// held in a field is shared with the original; Unity's Instantiate gives the copy
				// its own serialized data.
				var cc = (Component)c.CloneObject();
				map[c] = cc;
				copy.Attach(cc);
				if (cc is MonoBehaviour mb)
				{
					mb.awoken = mb.started = false;
					mb.coroutines = new List<Coroutine>();
					mb.invokes = new List<KeyValuePair<string, float>>();
				}
				cc.StandInCopied();
			}
			Transform t = copy.transform;
			t.children = new List<Transform>();
			t.parentTransform = null;
			scene.Add(copy);
			foreach (Transform child in source.transform.children)
			{
				GameObject cg = CopyTree(child.go, map);
				cg.transform.parentTransform = t;
				t.children.Add(cg.transform);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Transform) return;
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
					else if (v is Array a && !(f.DeclaringType == typeof(MonoBehaviour)))
					{
						var clone = (Array)a.Clone();
						for (int i = 0; i < clone.Length; i++)
							if (clone.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) clone.SetValue(me, i);
						f.SetValue(c, clone);
					}
				}
		}

		// Unity's serializer never leaves a script's public array, string or serializable class field null.
		internal static void Deserialize(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (f.GetValue(c) != null || f.IsInitOnly) continue;
				if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		static object CloneObject(this Object o) { return memberwiseClone.Invoke(o, null); }
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
