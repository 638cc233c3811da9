// Stand-in for the Unity engine (UnityEngine): objects and their lifetime, GameObject, components,
// MonoBehaviour messages, Transform, the frame loop, Time, Input, Camera, Application, PlayerPrefs,
// Resources and Debug. Nothing renders and no sound plays. Physics is in UnityEngine.Physics.cs,
// values and maths in UnityEngine.Math.cs, value-only parts in UnityEngine.Parts.cs, UI in
// UnityEngine.UI.cs.
//
// Host hooks (static class UnityEngine.Engine):
//   FrameTime (0.02 s), ScreenWidth/ScreenHeight (1280x720), PixelsPerUnit (10), ZoomOf (camera zoom, set by tk2dCamera)
//   Reset(), event Resetting, RegisterScene(name, build), LoadScene(name), Step(frames), Run(seconds), event Tick,
//   SetPointer(screenPos, held), PressKey(key), Click(selectable), PauseApp(paused), RegisterResource(name, asset),
//   Prefab(name, build), SetSeed(seed), QuitRequested, OpenedUrls, Log, Errors.
// Frame: Start (not yet started) ; if timeScale > 0: FixedUpdate, trigger events ; Update ; due Invokes ; Tick ;
//   LateUpdate ; pending Destroys ; pending scene load.
// Message methods (Awake, OnEnable, Start, Update, OnTrigger..., SendMessage targets) are found by name,
// public or private. An exception thrown by one is logged (Log and Errors) and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		public const int ScreenWidth = 1280, ScreenHeight = 720;
		public const float PixelsPerUnit = 10f;
		/// <summary>Zoom of a camera for ScreenToWorldPoint; tk2dCamera sets this (ZoomFactor). Default 1.</summary>
		public static Func<Camera, float> ZoomOf = c => 1f;

		public static bool QuitRequested;
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Every Debug.Log / stand-in console line (also written to Console.Out).</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Debug.LogError lines and exceptions thrown by message methods (also in Log).</summary>
		public static readonly List<string> Errors = new List<string>();

		public static event Action Resetting;
		public static event Action Tick;

		// ---- state ----
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Component> sceneComponents = new List<Component>();
		internal static readonly List<GameObject> assetObjects = new List<GameObject>();
		internal static int prefabDepth, deferWake;
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static string pendingLoad;
		internal static string loadedLevelName = "";
		internal static int loadedLevel = -1;

		class PendingInvoke { public MonoBehaviour target; public string method; public double due; }
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

		// time
		internal static double time, unscaledTime;
		internal static float timeScale = 1f, deltaTime;
		internal static int frameCount;

		// input
		internal static Vector3 mousePosition;
		internal static bool pointerHeld, downLatch, upLatch, mouseDown, mouseUp;
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		// ---- host hooks ----
		public static void Reset()
		{
			foreach (var go in sceneObjects.Concat(assetObjects).ToList()) go.MarkDestroyed();
			sceneObjects.Clear(); sceneComponents.Clear(); assetObjects.Clear();
			pendingDestroy.Clear(); sceneNames.Clear(); sceneBuilders.Clear(); resources.Clear();
			invokes.Clear(); pendingLoad = null; loadedLevelName = ""; loadedLevel = -1;
			prefabDepth = 0; deferWake = 0;
			time = 0; unscaledTime = 0; timeScale = 1f; deltaTime = 0; frameCount = 0;
			mousePosition = Vector3.zero; pointerHeld = downLatch = upLatch = mouseDown = mouseUp = false;
			pendingKeys.Clear(); keysDown.Clear();
			PlayerPrefs.DeleteAll();
			QuitRequested = false; OpenedUrls.Clear(); Log.Clear(); Errors.Clear();
			Random.Seed(0);
			PhysicsWorld.Clear();
			EventSystems.EventSystem.current.SetSelectedGameObject(null);
			Resetting?.Invoke();
		}

		/// <summary>Registers a scene builder; LoadLevel(index) counts registrations in order.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneBuilders.ContainsKey(name)) sceneNames.Add(name);
			sceneBuilders[name] = build;
		}

		/// <summary>Loads a scene at once: objects not kept by DontDestroyOnLoad are destroyed, the builder runs, then Awake/OnEnable; Start comes on the next frame.</summary>
		public static void LoadScene(string name)
		{
			pendingLoad = null;
			foreach (var go in sceneObjects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(go);
			ProcessDestroys();
			loadedLevelName = name;
			loadedLevel = sceneNames.IndexOf(name);
			if (sceneBuilders.TryGetValue(name, out var build))
			{
				deferWake++;
				try { build(); }
				finally { deferWake--; }
				if (deferWake == 0)
					foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList()) Refresh(go);
			}
			else Debug.Log("Scene '" + name + "' has no builder; the scene is empty");
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Run(float seconds) => Step((int)Math.Ceiling(Math.Round(seconds / FrameTime, 4)));

		public static void SetPointer(Vector2 screenPos, bool held)
		{
			mousePosition = new Vector3(screenPos.x, screenPos.y, 0);
			if (held && !pointerHeld) downLatch = true;
			if (!held && pointerHeld) upLatch = true;
			pointerHeld = held;
		}

		public static void PressKey(KeyCode key) => pendingKeys.Add(key);

		/// <summary>A UI press; goes through only if s is interactable, active in the hierarchy and no CanvasGroup on it or above is non-interactable.</summary>
		public static bool Click(UI.Selectable s)
		{
			if (s == null || !s.interactable || !s.enabled || !s.gameObject.activeInHierarchy) return false;
			for (Transform t = s.transform; t != null; t = t.parent)
				foreach (var g in t.gameObject.components.OfType<CanvasGroup>())
					if (!g.interactable) return false;
			EventSystems.EventSystem.current.SetSelectedGameObject(s.gameObject);
			try
			{
				if (s is UI.Toggle tg) { tg.isOn = !tg.isOn; tg.onValueChanged.Invoke(tg.isOn); }
				else if (s is UI.Button b) b.onClick.Invoke();
			}
			catch (Exception e) { LogException(e, s.GetType().Name + " click"); }
			return true;
		}

		/// <summary>OnApplicationPause(paused) to every behaviour on an active object.</summary>
		public static void PauseApp(bool paused)
		{
			foreach (var mb in LiveBehaviours()) if (mb.gameObject.activeInHierarchy) Send(mb, "OnApplicationPause", paused, true);
		}

		public static void RegisterResource(string name, Object asset) => resources[name] = asset;

		/// <summary>Makes an asset GameObject (no callbacks, no physics, not found, kept across loads), runs build on it and registers it as resource name.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			prefabDepth++;
			GameObject go;
			try { go = new GameObject(name); build?.Invoke(go); }
			finally { prefabDepth--; }
			RegisterResource(name, go);
			return go;
		}

		public static void SetSeed(int seed) => Random.Seed(seed);

		// ---- frame ----
		static void Frame()
		{
			frameCount++;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			unscaledTime += FrameTime;
			mouseDown = downLatch; mouseUp = upLatch; downLatch = upLatch = false;
			keysDown.Clear(); keysDown.UnionWith(pendingKeys); pendingKeys.Clear();

			foreach (var mb in LiveBehaviours())
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
			if (timeScale > 0)
			{
				ForEachRunning("FixedUpdate");
				PhysicsWorld.Step();
			}
			ForEachRunning("Update");
			RunInvokes();
			if (Tick != null)
				foreach (Action a in Tick.GetInvocationList())
				{
					try { a(); } catch (Exception e) { LogException(e, "Tick"); }
				}
			ForEachRunning("LateUpdate");
			ProcessDestroys();
			if (pendingLoad != null) LoadScene(pendingLoad);
			mouseDown = mouseUp = false; keysDown.Clear();
		}

		static MonoBehaviour[] LiveBehaviours() => sceneComponents.OfType<MonoBehaviour>().ToArray();

		static void ForEachRunning(string message)
		{
			foreach (var mb in LiveBehaviours())
				if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
		}

		static void RunInvokes()
		{
			var due = invokes.Where(i => i.due <= time + 1e-6).OrderBy(i => i.due).ToList();
			foreach (var i in due)
			{
				invokes.Remove(i);
				if (i.target != null) Send(i.target, i.method);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay) =>
			invokes.Add(new PendingInvoke { target = mb, method = method, due = time + delay });

		internal static void CancelInvokes(MonoBehaviour mb, string method) =>
			invokes.RemoveAll(i => ReferenceEquals(i.target, mb) && (method == null || i.method == method));

		internal static void RequestLoad(string name) => pendingLoad = name;

		internal static void RequestLoad(int index)
		{
			if (index >= 0 && index < sceneNames.Count) pendingLoad = sceneNames[index];
			else Debug.LogError("Application.LoadLevel: no scene with index " + index);
		}


		// ---- lifetime ----
		internal static void Register(GameObject go)
		{
			if (prefabDepth > 0) assetObjects.Add(go);
			else { go.inScene = true; sceneObjects.Add(go); }
		}

		/// <summary>Awake / OnEnable / OnDisable for the behaviours under go, from their current state.</summary>
		internal static void Refresh(GameObject go)
		{
			if (go.destroyed || !go.inScene || deferWake > 0) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb) RefreshBehaviour(mb);
			foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go == null || !mb.go.inScene || deferWake > 0) return;
			if (!mb.awoken && mb.go.activeInHierarchy) { mb.awoken = true; Send(mb, "Awake"); }
			bool want = mb.awoken && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;
			if (want && !mb.enableCalled) { mb.enableCalled = true; Send(mb, "OnEnable"); }
			else if (!want && mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
		}

		internal static void Destroy(Object o)
		{
			if (o == null || pendingDestroy.Contains(o)) return;
			pendingDestroy.Add(o);
		}

		static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToList(); pendingDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject go)
			{
				var all = new List<GameObject>(); go.Collect(all);
				var behaviours = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
				foreach (var mb in behaviours)
					if (mb.enableCalled && !mb.destroyed) { mb.enableCalled = false; Send(mb, "OnDisable"); }
				foreach (var mb in behaviours)
					if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.parentT = null;
				foreach (var g in all) g.MarkDestroyed();
				sceneObjects.RemoveAll(g => g.destroyed);
				assetObjects.RemoveAll(g => g.destroyed);
				sceneComponents.RemoveAll(c => c.destroyed);
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the Transform of '" + c.name + "' is not allowed"); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.enableCalled) { mb.enableCalled = false; Send(mb, "OnDisable"); }
					if (mb.awoken) Send(mb, "OnDestroy");
				}
				c.go?.components.Remove(c);
				c.destroyed = true;
				sceneComponents.Remove(c);
			}
			else o.destroyed = true;
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), (MethodInfo m, Type[] ps)[]> methodCache = new Dictionary<(Type, string), (MethodInfo, Type[])[]>();

		static (MethodInfo m, Type[] ps)[] Methods(Type t, string name)
		{
			if (methodCache.TryGetValue((t, name), out var found)) return found;
			var list = new List<(MethodInfo, Type[])>();
			for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add((m, m.GetParameters().Select(p => p.ParameterType).ToArray()));
			return methodCache[(t, name)] = list.ToArray();
		}

		/// <summary>Calls the message method name on mb if it has one. With a value: a one-parameter method taking it, else one without parameters. Returns whether one was found.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object value = null, bool hasValue = false)
		{
			var ms = Methods(mb.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = null; object[] args = null;
			if (hasValue)
				foreach (var x in ms)
					if (x.ps.Length == 1 && (value == null ? !x.ps[0].IsValueType : x.ps[0].IsInstanceOfType(value))) { m = x.m; args = new[] { value }; break; }
			if (m == null)
				foreach (var x in ms) if (x.ps.Length == 0) { m = x.m; break; }
			if (m == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": no matching parameters");
				return true;
			}
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e, mb.GetType().Name + "." + name); }
			return true;
		}

		internal static void LogException(Exception e, string where)
		{
			string top = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
			Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where + (top != null ? "; " + top : "") + ")");
		}

		internal static void Say(string line, bool error = false)
		{
			Console.Out.WriteLine(line);
			Log.Add(line);
			if (error) Errors.Add(line);
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (original is GameObject || original is Component)
			{
				GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
				var pairs = new List<(Component, Component)>();
				deferWake++;
				GameObject copy;
				try { copy = CopyTree(src, null, map, pairs); }
				finally { deferWake--; }
				copy.name = src.name + "(Clone)";
				foreach (var (from, to) in pairs) CopyFields(from, to, map);
				copy.transform.position = position ?? src.transform.position;
				copy.transform.localEulerAngles = rotation.HasValue ? rotation.Value.eulerAngles : new Vector3(0, 0, src.transform.eulerAngles.z);
				foreach (var (from, to) in pairs) to.OnCloned();
				Refresh(copy);
				return map[original];
			}
			var o = (Object)New(original.GetType());
			o.name = original.name + "(Clone)";
			CopyFields(original, o, map);
			return o;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go; map[src.transform] = go.transform;
			var t = go.transform; var st = src.transform;
			t.lp = st.lp; t.le = st.le; t.ls = st.ls;
			if (st is RectTransform srt && t is RectTransform rt) rt.sizeDelta = srt.sizeDelta;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)New(c.GetType());
				go.Attach(nc);
				map[c] = nc;
				pairs.Add((c, nc));
			}
			foreach (var child in st.children) CopyTree(child.gameObject, t, map, pairs);
			return go;
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			if (from is Behaviour fb && to is Behaviour tb) tb.enabledFlag = fb.enabledFlag;
			for (Type k = from.GetType(); k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
			{
				bool standIn = IsStandIn(k);
				foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!standIn)
					{
						if (f.IsInitOnly) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (!Serializable(f.FieldType)) continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map, standIn, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && t.GetCustomAttribute<SerializableAttribute>() != null;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool standIn, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is string || v.GetType().IsValueType) return v;
			if (v is Events.UnityEventBase ev) return ev.CloneFor(x => x is Object xo && map.TryGetValue(xo, out var xm) ? xm : x);
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, standIn, depth + 1), i);
				return na;
			}
			var vt = v.GetType();
			if (v is IDictionary d)
			{
				var nd = (IDictionary)New(vt);
				foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, standIn, depth + 1);
				return nd;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, standIn, depth + 1));
				return nl;
			}
			if (!standIn && depth < 10 && vt.GetCustomAttribute<SerializableAttribute>() != null && !(vt.Namespace ?? "").StartsWith("System"))
			{
				var n = New(vt);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}

	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	/// <summary>
	/// Only Self exists in this stub; Unity's Space also has World.
	/// </summary>
	public enum Space { Self = 1 }

	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => o is Object uo ? this == uo : (o == null && !Alive(this));
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal virtual void OnCloned() { }

		/// <summary>Destroyed at the end of the frame: a GameObject with its children and components (OnDisable, then OnDestroy), a component alone.</summary>
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		/// <summary>
		/// Destroys at once and ignores allowDestroyingAssets, so asset objects made with
		/// Engine.Prefab are destroyed too; Unity refuses to destroy assets unless that argument is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

		/// <summary>The first T on an active object in the scene (creation order).</summary>
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) =>
			Engine.sceneComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy);

		/// <summary>Keeps the object's root across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// Keeps the root of whatever object is given, child or not; Unity applies
			// DontDestroyOnLoad only to root objects and only warns when given a child.
			if (go != null) go.transform.root.gameObject.kept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform t;
		internal bool activeSelfFlag = true, inScene, kept;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Register(this);
			t = components.Any(c => c == typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(t);
			foreach (var c in components) if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
		}

		public Transform transform => t;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => !destroyed && inScene && activeSelfFlag && (t.parentT == null || t.parentT.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (inScene) Engine.sceneComponents.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return t;
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T x && !c.destroyed) return x; return default; }

		/// <summary>On itself, else depth-first on children that are active (activeSelf).</summary>
		public T GetComponentInChildren<T>()
		{
			var mine = GetComponent<T>();
			if (mine != null && !(mine is Object o && !o)) return mine;
			foreach (var child in t.children)
				if (child.gameObject.activeSelfFlag)
				{
					var found = child.gameObject.GetComponentInChildren<T>();
					if (found != null) return found;
				}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => SendMessage(methodName, value, true, options);

		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed && Engine.Send(mb, methodName, value, hasValue)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public Collider2D collider2D => GetComponent<Collider2D>();
		public Collider collider => GetComponent<Collider>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		/// <summary>The first active object with this tag (creation order), null when none.</summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.sceneObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		/// <summary>
		/// Matches the whole name only; unlike Unity, a name containing "/" is not read as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.sceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		internal void Collect(List<GameObject> into)
		{
			into.Add(this);
			foreach (var child in t.children) child.gameObject.Collect(into);
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
			foreach (var c in components) c.destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }
		public string tag { get => go.tag; set => go.tag = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);

		public Collider2D collider2D => go.collider2D;
		public Collider collider => go.collider;
		public ParticleSystem particleSystem => go.particleSystem;
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && !destroyed && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableCalled, started;

		/// <summary>Calls methodName (public or private) after the given seconds of game time.</summary>
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
		public void CancelInvoke() => Engine.CancelInvokes(this, null);
	}

	/// <summary>Position, rotation about z and scale, local to the parent.</summary>
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		/// <summary>
		/// Only the z Euler angle turns anything in this stub: positions, directions and colliders
		/// ignore x and y rotation, unlike Unity's full 3D rotation.
		/// </summary>
		internal Vector3 lp, le, ls = Vector3.one;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles
		{
			get => le;
			set => le = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
		}
		public Vector3 eulerAngles
		{
			get => new Vector3(le.x, le.y, Mathf.Repeat(WorldAngle, 360f));
			set => localEulerAngles = new Vector3(value.x, value.y, value.z - (parentT != null ? parentT.WorldAngle : 0f));
		}
		internal float WorldAngle => le.z + (parentT != null ? parentT.WorldAngle : 0f);
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

		public Vector3 position
		{
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		static Vector3 RotZ(Vector3 v, float degrees)
		{
			double a = degrees * Math.PI / 180.0, c = Math.Cos(a), s = Math.Sin(a);
			return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = lp + RotZ(Vector3.Scale(ls, p), le.z);
			return parentT == null ? local : parentT.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 w)
		{
			var q = parentT == null ? w : parentT.InverseTransformPoint(w);
			var r = RotZ(q - lp, -le.z);
			return new Vector3(Div(r.x, ls.x), Div(r.y, ls.y), Div(r.z, ls.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 TransformDirection(Vector3 d) => RotZ(d, WorldAngle);

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent { get => parentT; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			for (var a = p; a != null; a = a.parentT) if (a == this) return;
			Vector3 wp = position; float wa = WorldAngle; Vector3 ws = lossyScale;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				localEulerAngles = new Vector3(le.x, le.y, wa - (p != null ? p.WorldAngle : 0f));
				if (p != null) { var ps = p.lossyScale; ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
				else ls = ws;
			}
			Engine.Refresh(gameObject);
		}

		public Transform root { get { var r = this; while (r.parentT != null) r = r.parentT; return r; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform p) { for (var a = this; a != null; a = a.parentT) if (a == p) return true; return false; }

		/// <summary>A child by name, inactive ones too; "a/b" walks down.</summary>
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (var part in name.Split('/'))
			{
				cur = cur.children.FirstOrDefault(c => c.name == part);
				if (cur == null) return null;
			}
			return cur;
		}
		public Transform FindChild(string name) => Find(name);

		public void Rotate(Vector3 eulers) => localEulerAngles = le + eulers;
		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) =>
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
	}

	/// <summary>The transform of UI objects; anchoredPosition is the local x, y.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// Read and written as the plain local x and y, with anchors and pivot ignored, unlike
		/// Unity, where it is measured from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}

	public static class Time
	{
		/// <summary>
		/// FrameTime times timeScale, fixed for each Engine.Step frame; Unity measures the real
		/// time of each frame instead.
		/// </summary>
		public static float deltaTime => Engine.deltaTime;
		/// <summary>
		/// Always the fixed FrameTime of 0.02 s in this stub, unlike Unity, which measures the real
		/// time between frames.
		/// </summary>
		public static float unscaledDeltaTime => Engine.FrameTime;
		public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0f, value); }
	}

	/// <summary>
	/// Only None and Escape exist in this stub, unlike Unity's KeyCode, which names every key and
	/// button.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>Mouse button 0 is the pointer (finger 0) set by Engine.SetPointer; keys come from Engine.PressKey.</summary>
	public static class Input
	{
		public static Vector3 mousePosition => Engine.mousePosition;
		/// <summary>
		/// Only button 0 is ever reported, driven by Engine.SetPointer; any other button always
		/// gives false here, unlike Unity, which reads the real mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && Engine.pointerHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
		/// <summary>
		/// True only for keys queued with Engine.PressKey before the current frame, and only during
		/// that frame; no keyboard is read, unlike Unity.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
	}

	/// <summary>Screen pixels map to world units through the camera's position: world = cam.xy + (screen - centre) / (PixelsPerUnit * zoom).</summary>
	public class Camera : Behaviour
	{
		/// <summary>The enabled camera on an active object tagged "MainCamera" (first created), null when none.</summary>
		public static Camera main => (Camera)Engine.sceneComponents.FirstOrDefault(c => c is Camera cam && cam.isActiveAndEnabled && cam.go.tag == "MainCamera");

		/// <summary>
		/// Screen and world are linked by the fixed PixelsPerUnit and the ZoomOf hook, not by the
		/// camera's projection, orthographic size or rotation as in Unity.
		/// </summary>
		float Scale => Engine.PixelsPerUnit * Engine.ZoomOf(this);

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position; float s = Scale;
			return new Vector3(c.x + (p.x - Engine.ScreenWidth / 2f) / s, c.y + (p.y - Engine.ScreenHeight / 2f) / s, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position; float s = Scale;
			return new Vector3(Engine.ScreenWidth / 2f + (w.x - c.x) * s, Engine.ScreenHeight / 2f + (w.y - c.y) * s, w.z - c.z);
		}
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, whatever the host runs on, unlike Unity, which reports the
		/// platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static string loadedLevelName => Engine.loadedLevelName;
		public static int loadedLevel => Engine.loadedLevel;
		/// <summary>Loads the scene at the end of the frame.</summary>
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static void LoadLevel(int index) => Engine.RequestLoad(index);
		/// <summary>
		/// Only raises Engine.QuitRequested and logs a line; nothing closes, unlike Unity, where a
		/// built player exits.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Only records the text in Engine.OpenedUrls and logs it; no browser opens, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }
	}

	/// <summary>In memory; cleared by Engine.Reset.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary, and Engine.Reset clears them; Unity's PlayerPrefs
		/// are written to storage and survive between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetString(string key, string value) => values[key] = value ?? "";
		public static void SetInt(string key, int value) => values[key] = value;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();
	}

	/// <summary>What the host registered with Engine.RegisterResource / Engine.Prefab; null when none.</summary>
	public static class Resources
	{
		/// <summary>
		/// Looks only at names registered through Engine.RegisterResource or Engine.Prefab,
		/// compared as whole strings, where Unity loads assets from Resources folders by path. As
		/// in Unity, a name that is not there gives null; a registered object that has since been
		/// destroyed also gives null here.
		/// </summary>
		public static Object Load(string path) => Engine.resources.TryGetValue(path, out var o) && o ? o : null;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Say(message == null ? "Null" : message.ToString());
		/// <summary>
		/// Writes the message with an "Error: " prefix to Console.Out, Engine.Log and
		/// Engine.Errors, where Unity keeps the message text as it is and marks the entry as an
		/// error in its console.
		/// </summary>
		public static void LogError(object message) => Engine.Say("Error: " + message, true);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); o.name = ""; return o; }
	}
}
