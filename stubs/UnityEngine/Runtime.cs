// Stand-in for Unity's scripting runtime: MonoBehaviour, coroutines and yield instructions, Time, Input, Screen, Application, Debug, PlayerPrefs, Resources, SceneManager, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine {
	public class Behaviour : Component {
		internal bool en = true;
		public bool enabled {
			get { return en; }
			set { if (en == value) return; en = value; if (this is MonoBehaviour mb) Engine.Refresh(mb, go.activeInHierarchy); }
		}
		public bool isActiveAndEnabled => en && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabled;
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public Coroutine StartCoroutine(string method, object arg = null) {
			var m = Engine.Method(GetType(), method);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }));
		}
		public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
		public void StopCoroutine(IEnumerator e) { foreach (var c in Engine.coroutines) if (c.owner == this && c.routine == e) c.done = true; }
		public void StopCoroutine(string method) { foreach (var c in Engine.coroutines) if (c.owner == this && c.method == method) c.done = true; }
		public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
		public void Invoke(string method, float delay) => Engine.Invoke(this, method, delay, 0);
		public void InvokeRepeating(string method, float delay, float rate) => Engine.Invoke(this, method, delay, Math.Max(rate, 1e-4f));
		public void CancelInvoke() => Engine.CancelInvoke(this, null);
		public void CancelInvoke(string method) => Engine.CancelInvoke(this, method);
		public bool IsInvoking() => Engine.IsInvoking(this, null);
		public bool IsInvoking(string method) => Engine.IsInvoking(this, method);
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		readonly float until;
		public WaitForSecondsRealtime(float s) { until = Time.realtimeSinceStartup + s; }
		/// <summary>
		/// realtimeSinceStartup moves only when Time.Advance steps a frame, so this wait counts
		/// stepped time rather than wall-clock time as in Unity.
		/// </summary>
		public override bool keepWaiting => Time.realtimeSinceStartup < until - 1e-5f;
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> p;
		public WaitUntil(Func<bool> p) { this.p = p; }
		public override bool keepWaiting => !p();
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> p;
		public WaitWhile(Func<bool> p) { this.p = p; }
		public override bool keepWaiting => p();
	}
	public class AsyncOperation : YieldInstruction {
		/// <summary>
		/// isDone is true and progress is 1 at once in this stub, while Unity reports a load that
		/// is still running as not done, with progress below 1.
		/// </summary>
		public bool isDone => true;
		public float progress => 1;
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal string method;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		float resumeAt;
		int frame;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner; this.routine = routine; stack.Push(routine);
			method = routine.GetType().Name.Split('>')[0].TrimStart('<');
		}
		internal bool Ready(bool endOfFrame) {
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= frame) return false;
			switch (wait) {
				case WaitForSeconds _: return Time.time >= resumeAt - 1e-5f;
				case Coroutine c: return c.done;
				case IEnumerator e when !(e is CustomYieldInstruction): return true;
				case CustomYieldInstruction y: return !y.keepWaiting;
				default: return true;
			}
		}
		internal void Advance() {
			while (!done) {
				if (stack.Count == 0) { done = true; return; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); } catch (Exception ex) { Engine.Fail(ex); done = true; return; }
				if (done) return;
				if (!moved) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator e && !(y is CustomYieldInstruction)) { stack.Push(e); continue; }
				wait = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}

	public static class Time {
		static double t, ut;
		public static float time => (float)t;
		public static float realtimeSinceStartup => (float)ut;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Setting fixedDeltaTime does nothing in this stub; the value always comes from the
		/// engine's frame time, while Unity stores what is set.
		/// </summary>
		public static float fixedDeltaTime { get { return Engine.FrameTime; } set { } }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		internal static void Reset() { t = ut = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
		internal static void Advance(float dt) {
			frameCount++;
			unscaledDeltaTime = dt; ut += dt;
			deltaTime = dt * timeScale; t += deltaTime;
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static bool GetKey(KeyCode k) => Engine.keys.Contains(k);
		/// <summary>
		/// GetKeyDown is true on every frame the key is held in this stub, the same as GetKey,
		/// while Unity gives true only on the frame the key goes down.
		/// </summary>
		public static bool GetKeyDown(KeyCode k) => Engine.keys.Contains(k);
		/// <summary>
		/// GetKeyUp is true while the key is held in this stub, while Unity gives true only on the
		/// frame the key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode k) => Engine.keys.Contains(k);
		public static Touch[] touches = new Touch[0];
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Screen {
		public static int width = 1920, height = 1080;
		public static float dpi = 320;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

	public static class Application {
		// What the game asked the device to open, in order (the tests read it); each is printed as the device would show it.
		public static readonly List<string> openedUrls = new List<string>();
		public static void OpenURL(string url) { openedUrls.Add(url); Console.WriteLine("[opens] " + url); }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate = -1;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static string version = "1.0";
		public static string dataPath => Path.GetFullPath("Data");
		public static bool quitting { get; private set; }
		public static void Quit() { if (!quitting) { quitting = true; Engine.Quit(); } }
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
		internal static void Reset() { openedUrls.Clear(); quitting = false; }
	}

	public static class Debug {
		static readonly bool verbose = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
		public static void Log(object m) { if (verbose) Console.Error.WriteLine(m); }
		public static void Log(object m, Object ctx) => Log(m);
		public static void LogFormat(string f, params object[] a) => Log(string.Format(f, a));
		/// <summary>
		/// Warnings print only when GAME_LOG is 1, like plain logs, while Unity always shows them.
		/// </summary>
		public static void LogWarning(object m) => Log(m);
		public static void LogWarning(object m, Object ctx) => Log(m);
		public static void LogError(object m) => Console.Error.WriteLine("Error: " + m);
		public static void LogError(object m, Object ctx) => LogError(m);
		public static void LogErrorFormat(string f, params object[] a) => LogError(string.Format(f, a));
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawSphere(Vector3 c, float r) { }
		public static void DrawWireMesh(Mesh m, Vector3 p, Quaternion r, Vector3 s) { }
	}

	public static class SystemInfo {
		public static string deviceModel => "Stand-in device";
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static int graphicsMemorySize => 2048;
		public static int systemMemorySize => 4096;
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => 2000;
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		internal static string Folder => Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_PREFS_DIR") is string d && d != "" ? d : ".prefs");
		static string FilePath => Path.Combine(Folder, "PlayerPrefs.txt");
		// One line a key: type letter, tab, key, tab, value (escaped).
		internal static void Load() {
			prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath)) {
				var p = line.Split('\t');
				if (p.Length < 3) continue;
				string k = Unescape(p[1]), v = Unescape(p[2]);
				prefs[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
		public static void Save() {
			Directory.CreateDirectory(Folder);
			File.WriteAllLines(FilePath, prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
				Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
		}
		/// <summary>
		/// Each set writes the whole file at once in this stub, while Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string k, object v) { prefs[k] = v; Save(); }
		public static void SetInt(string k, int v) => Set(k, v);
		public static void SetFloat(string k, float v) => Set(k, v);
		public static void SetString(string k, string v) => Set(k, v ?? "");
		public static int GetInt(string k, int d = 0) => prefs.TryGetValue(k, out var v) && v is int i ? i : d;
		public static float GetFloat(string k, float d = 0) => prefs.TryGetValue(k, out var v) && v is float f ? f : d;
		public static string GetString(string k, string d = "") => prefs.TryGetValue(k, out var v) && v is string s ? s : d;
		public static bool HasKey(string k) => prefs.ContainsKey(k);
		public static void DeleteKey(string k) { if (prefs.Remove(k)) Save(); }
	}

	public static class Resources {
		public static Object Load(string path) => Engine.Load(path);
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type t) {
			var o = Engine.Load(path);
			if (o is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
			return t.IsInstanceOfType(o) ? o : null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
	/// <summary>
	/// min and max are dropped in this stub; Unity keeps them in the attribute's min and max
	/// fields.
	/// </summary>
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type t) { type = t; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }
	public struct Scene {
		public string name { get; internal set; }
	}
	public static class SceneManager {
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
		public static void LoadScene(string name) => Engine.LoadScene(name);
		/// <summary>
		/// The mode is ignored, so an additive load replaces the scene as a single load does,
		/// unlike Unity, which keeps the scenes already loaded.
		/// </summary>
		public static void LoadScene(string name, LoadSceneMode mode) => Engine.LoadScene(name);
		public static void LoadScene(int index) => Engine.LoadScene(Engine.sceneOrder[index]);
		internal static void Reset() => sceneLoaded = null;
		internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
	}
}
