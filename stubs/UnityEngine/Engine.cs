// Stand-in for the Unity player loop: the frame loop, lifecycle messages, coroutines, Invoke, Destroy, Instantiate, placeholders, scene and resource registries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn {
	public static class Engine {
		public static float FrameTime = 0.02f;
		public static readonly List<Exception> Errors = new List<Exception>();
		internal static int assetDepth, structure, moves;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal static string pendingScene, activeScene = "";
		// A pressed key goes down and up again within the next frame (a tap).
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();

		public static void Reset() {
			// The old objects are gone (== null), without their callbacks.
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects = new List<GameObject>();
			AI.NavMeshAgent.agents.Clear();
			behaviours = new List<MonoBehaviour>();
			coroutines = new List<Coroutine>();
			doomed = new List<(Object, float)>();
			invokes = new List<(MonoBehaviour, string, float, float)>();
			loaded = new Dictionary<string, Object>();
			pendingScene = null; activeScene = "";
			keys.Clear(); pressed.Clear();
			Errors.Clear();
			Time.Reset();
			Physics.Reset();
			Application.Reset();
			Social.requests.Clear();
			SocialPlatforms.Local.signedIn = Environment.GetEnvironmentVariable("GAME_SIGNED_IN") == "1";
			Social.Active = new SocialPlatforms.Local();
			AudioSource.played.Clear();
			Input.touches = new Touch[0];
			PlayerPrefs.Load();
			Random.InitState(0);
			SceneManager.Reset();
			EventSystems.EventSystem.current = null;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
		public static void RegisterResource(string path, Func<Object> make) { resources[path] = make; }
		public static void PressKey(KeyCode k) { pressed.Add(k); }

		// The application's messages, sent to every live MonoBehaviour.
		public static void Quit() { foreach (var mb in Live()) Call(mb, "OnApplicationQuit"); }
		public static void Pause(bool paused) { foreach (var mb in Live()) Call(mb, "OnApplicationPause", paused); }
		public static void Focus(bool focus) { foreach (var mb in Live()) Call(mb, "OnApplicationFocus", focus); }

		public static void Run(float seconds) {
			int n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < n; i++) Step();
		}

		public static void Step() {
			// What was asked for between frames belongs to the last frame: its end comes before the load.
			if (pendingScene != null) RunCoroutines(true);
			LoadPending();
			// Every frame advances time by the same FrameTime. In Unity, deltaTime follows the
			// real length of each frame.
			Time.Advance(FrameTime);
			keys.Clear(); keys.UnionWith(pressed);
			pressed.Clear();
			foreach (var mb in Live()) if (!mb.started && mb.onEnabled) { mb.started = true; Call(mb, "Start"); }
			// FixedUpdate runs exactly once per frame, with the same step as the frame. In Unity
			// it runs zero or more times per frame, depending on the fixed timestep.
			foreach (var mb in Live(true)) Call(mb, "FixedUpdate");
			Physics.Simulate(FrameTime);
			foreach (var mb in Live(true)) Call(mb, "Update");
			AI.NavMeshAgent.Tick(Time.deltaTime);
			RunInvokes();
			RunCoroutines(false);
			foreach (var mb in Live(true)) Call(mb, "LateUpdate");
			foreach (var mb in Live(true)) if (mb.GetComponent<Camera>() is Camera c && c.enabled) Call(mb, "OnPostRender");
			RunCoroutines(true);
			EndOfFrame();
		}

		static IEnumerable<MonoBehaviour> Live(bool started = false) => behaviours.ToArray().Where(mb => !mb.destroyed && mb.onEnabled && (mb.started || !started));

		internal static void EndOfFrame() {
			foreach (var d in doomed.ToArray()) if (d.at <= Time.time) { doomed.Remove(d); DestroyNow(d.obj); }
			LoadPending();
		}

		// A scene asked for during a frame loads at its end; one asked for between frames loads before the next.
		static void LoadPending() {
			if (pendingScene == null) return;
			string s = pendingScene;
			pendingScene = null;
			foreach (var g in objects.ToArray()) if (g.transform.parent == null && g.InScene && !g.keep) DestroyNow(g);
			activeScene = s;
			scenes[s]();
			SceneManager.Loaded(s);
		}

		internal static void LoadScene(string name) {
			// An unregistered scene throws here. Unity instead logs an error saying the scene is
			// not in the build settings, and the game goes on.
			if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
			pendingScene = name;
		}

		internal static Object Load(string path) {
			if (loaded.TryGetValue(path, out var o) && o) return o;
			if (!resources.TryGetValue(path, out var make)) return null;
			assetDepth++;
			try { o = make(); } finally { assetDepth--; }
			return loaded[path] = o;
		}

		// Lifecycle: Awake on first activation, OnEnable/OnDisable as the object's active state changes.
		internal static void Refresh(GameObject g) {
			structure++;
			bool on = g.activeInHierarchy;
			foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb, on);
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Refresh(MonoBehaviour mb, bool on) {
			if (mb.destroyed) return;
			if (on && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (on && mb.enabled && !mb.onEnabled && !mb.destroyed) { mb.onEnabled = true; Call(mb, "OnEnable"); }
			else if ((!on || !mb.enabled) && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
			if (!on) mb.StopAllCoroutines();
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Method(Type t, string name) {
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(t, name)] = m;
		}

		// Calls a message by name, as Unity does (a coroutine if it returns IEnumerator); an exception is logged and the frame goes on.
		internal static bool Call(MonoBehaviour mb, string name, object arg = null) {
			var m = Method(mb.GetType(), name);
			if (m == null) return false;
			try {
				var ps = m.GetParameters();
				object r = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (r is IEnumerator e) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) { Fail(ex.InnerException); }
			return true;
		}

		internal static void Fail(Exception ex) {
			Errors.Add(ex);
			Console.Error.WriteLine("Exception: " + ex);
		}

		internal static Component AddComponent(GameObject g, Type t, bool fill) {
			if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (g.GetComponent(rc.type) == null && !rc.type.IsAbstract) AddComponent(g, rc.type, fill);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = g;
			structure++;
			g.components.Add(c);
			if (fill && t.Assembly != typeof(Engine).Assembly) FillPlaceholders(c);
			if (c is MonoBehaviour mb) {
				behaviours.Add(mb);
				Refresh(mb, g.activeInHierarchy);
			}
			return c;
		}

		// Serialized fields as Unity sees them: public or [SerializeField], not static, const, readonly or [NonSerialized].
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] Serialized(Type t) {
			if (serialized.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(object); b = b.BaseType)
				list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))));
			return serialized[t] = list.ToArray();
		}

		static bool SerializableClass(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System" && t.GetConstructor(Type.EmptyTypes) != null;

		// Unset serialized fields get what Unity's scene loading gives them: "" for strings, empty arrays and lists,
		// new serializable class instances, and a blank placeholder object for engine-typed references.
		static void FillPlaceholders(object c, int depth = 0) {
			if (depth > 4) return;
			foreach (var f in Serialized(c.GetType())) {
				if (f.GetValue(c) is object v && !(v is Object ov && !ov)) continue;
				Type t = f.FieldType;
				object val = null;
				if (t == typeof(string)) val = "";
				else if (t.IsArray && t.GetArrayRank() == 1) val = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) val = Activator.CreateInstance(t);
				else if (typeof(Object).IsAssignableFrom(t)) val = Placeholder(t, f.Name);
				else if (SerializableClass(t)) { val = Activator.CreateInstance(t); FillPlaceholders(val, depth + 1); }
				if (val != null) f.SetValue(c, val);
			}
		}

		static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type> {
			{ typeof(Component), typeof(Transform) }, { typeof(Renderer), typeof(MeshRenderer) }, { typeof(Collider), typeof(BoxCollider) },
			{ typeof(UI.Graphic), typeof(UI.Image) }, { typeof(UI.MaskableGraphic), typeof(UI.Image) }, { typeof(UI.Selectable), typeof(UI.Button) },
			{ typeof(Texture), typeof(Texture2D) }, { typeof(Behaviour), typeof(MonoBehaviour) }
		};

		internal static Object Placeholder(Type t, string name) {
			if (t.Assembly != typeof(Engine).Assembly) return null;
			if (concrete.TryGetValue(t, out var ct)) t = ct;
			if (t.IsAbstract || t == typeof(Object) || t == typeof(MonoBehaviour)) return null;
			assetDepth++;
			try {
				if (t == typeof(GameObject)) return new GameObject(name) { blank = true };
				if (typeof(Component).IsAssignableFrom(t)) { var g = new GameObject(name) { blank = true }; return g.GetComponent(t) ?? AddComponent(g, t, false); }
				var o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			} finally { assetDepth--; }
		}

		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && g.InScene);

		internal static IEnumerable<Object> FindObjects(Type t) {
			foreach (var g in SceneObjects().ToArray()) {
				if (!g.activeInHierarchy) continue;
				if (t.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.components.ToArray()) if (t.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		internal static void ScheduleDestroy(Object o, float t) {
			// Destroying a Transform is silently ignored here. Unity logs an error saying the
			// Transform can't be destroyed and the GameObject should be destroyed instead.
			if (o is Transform) return;
			doomed.Add((o, Time.time + t));
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			structure++;
			if (o is GameObject g) {
				foreach (var ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				g.transform.parentT?.children.Remove(g.transform);
				g.destroyed = g.transform.destroyed = true;
				objects.Remove(g);
			} else if (o is Component c) {
				if (c is Transform) return;
				if (c is MonoBehaviour mb) {
					if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
					mb.StopAllCoroutines();
					behaviours.Remove(mb);
					invokes.RemoveAll(i => i.mb == mb);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		// Instantiate: clones the tree, copies component fields and points references inside the tree at the copies.
		internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays = true) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				copy.CopyFrom(original, new Dictionary<Object, Object>());
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var kv in map.ToArray()) if (kv.Key is Component sc) ((Component)kv.Value).CopyFrom(sc, map);
			var t = root.transform;
			if (parent != null) {
				t.parentT = parent; parent.children.Add(t);
				if (pos == null && worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
			}
			if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
			Refresh(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive, blank = src.blank };
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = g;
				g.components.Add(cc);
				if (cc is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = cc;
			}
			foreach (var ch in src.transform.children) {
				var cg = CloneTree(ch.gameObject, map);
				cg.transform.parentT = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static readonly Type[] stops = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
		static readonly Dictionary<Type, FieldInfo[]> allFields = new Dictionary<Type, FieldInfo[]>();
		// Engine types copy their whole state; game types copy their serialized fields, as Unity does.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool engine) {
			Type t = src.GetType();
			FieldInfo[] fs;
			if (t.Assembly == typeof(Engine).Assembly) {
				if (!allFields.TryGetValue(t, out fs)) {
					var l = new List<FieldInfo>();
					for (var b = t; b != null && b.Assembly == typeof(Engine).Assembly && !stops.Contains(b); b = b.BaseType)
						l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly));
					allFields[t] = fs = l.ToArray();
				}
			} else fs = Serialized(t);
			foreach (var f in fs) f.SetValue(dst, CopyValue(f.GetValue(src), map));
			if (src is Behaviour sb) ((Behaviour)dst).en = sb.en;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			// A listener set in the scene (a UnityEvent's call) on an object of the tree calls the copy.
			if (v is Delegate d) return d.Target is Object dt && map.TryGetValue(dt, out var dm) ? Delegate.CreateDelegate(d.GetType(), dm, d.Method) : d;
			if (v is Object o) {
				if (map.TryGetValue(o, out var m)) return m;
				// A placeholder belongs to its component: each copy gets its own.
				if ((o as GameObject ?? (o as Component)?.go)?.blank == true) {
					assetDepth++;
					try { return map[o] = Clone(o, null, null, null); } finally { assetDepth--; }
				}
				return o;
			}
			Type t = v.GetType();
			if (v is Array a) {
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var r = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) r.Add(CopyValue(x, map));
				return r;
			}
			if (SerializableClass(t)) {
				var r = Activator.CreateInstance(t);
				CopyFields(v, r, map, false);
				return r;
			}
			return v;
		}

		// Coroutines and Invoke, run after Update (WaitForEndOfFrame ones after LateUpdate).
		static void RunCoroutines(bool endOfFrame) {
			foreach (var c in coroutines.ToArray()) {
				if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
				if (c.Ready(endOfFrame)) c.Advance();
				if (c.done) coroutines.Remove(c);
			}
		}

		static void RunInvokes() {
			foreach (var i in invokes.ToArray()) {
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.repeat > 0) invokes.Add((i.mb, i.method, i.at + i.repeat, i.repeat));
				if (!i.mb.destroyed) Call(i.mb, i.method);
			}
		}

		internal static void Invoke(MonoBehaviour mb, string m, float delay, float repeat) => invokes.Add((mb, m, Time.time + delay, repeat));
		internal static void CancelInvoke(MonoBehaviour mb, string m) => invokes.RemoveAll(i => i.mb == mb && (m == null || i.method == m));
		internal static bool IsInvoking(MonoBehaviour mb, string m) => invokes.Any(i => i.mb == mb && (m == null || i.method == m));
	}
}
