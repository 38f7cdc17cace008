// Stand-in for Unity's WWW (real HTTP), JsonUtility, Network, Social (a local sign-in recorder that prints the leaderboard it opens), NavMesh (a flat walkable floor), Profiler, Analytics and SpatialTracking.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace UnityEngine {

	// Makes the real HTTP request (a POST when there is a body); it is done by the next frame, so runs repeat.
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<(int code, string reason, byte[] body, Dictionary<string, string> headers)> task;
		public string url { get; }
		public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }
		public WWW(string url, byte[] post) : this(url, post, new Dictionary<string, string>()) { }
		public WWW(string url, byte[] post, Dictionary<string, string> headers) {
			this.url = url;
			var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (post != null) req.Content = new ByteArrayContent(post);
			foreach (var h in headers) {
				if (string.Equals(h.Key, "host", StringComparison.OrdinalIgnoreCase)) continue;
				if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
					req.Content.Headers.Remove(h.Key);
					req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			task = Send(req);
		}
		static async Task<(int, string, byte[], Dictionary<string, string>)> Send(HttpRequestMessage req) {
			using (var r = await client.SendAsync(req).ConfigureAwait(false)) {
				var hs = new Dictionary<string, string>();
				foreach (var h in r.Headers.Concat(r.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				hs["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
				return ((int)r.StatusCode, r.ReasonPhrase, await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false), hs);
			}
		}
		/// <summary>
		/// isDone blocks for up to 30 seconds waiting on the request and is then true even if the
		/// request hasn't finished, while Unity's isDone returns at once and is false while the
		/// request runs.
		/// </summary>
		public bool isDone { get { try { task.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { } return true; } }
		public override bool keepWaiting => !isDone;
		public float progress => isDone ? 1 : 0;
		public string error {
			get {
				if (!isDone) return null;
				if (task.IsFaulted) return task.Exception.InnerException.Message;
				if (!task.IsCompleted) return "Request timeout";
				return task.Result.code >= 400 ? task.Result.code + " " + task.Result.reason : null;
			}
		}
		public byte[] bytes => isDone && task.IsCompletedSuccessfully ? task.Result.body : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public Dictionary<string, string> responseHeaders => isDone && task.IsCompletedSuccessfully ? task.Result.headers : new Dictionary<string, string>();
		/// <summary>
		/// texture is always a new blank 4 by 4 texture, whatever was downloaded, while Unity
		/// decodes the response as an image.
		/// </summary>
		public Texture2D texture => new Texture2D(4, 4);
		public void Dispose() { }
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
	}

	public struct NetworkPlayer {
		/// <summary>
		/// Both addresses are fixed at the loopback address in this stub, while Unity reports the
		/// device's real ones.
		/// </summary>
		public string ipAddress => "127.0.0.1";
		public string externalIP => "127.0.0.1";
	}

	public static class Network {
		public static NetworkPlayer player => new NetworkPlayer();
	}

	// Public and [SerializeField] fields of serializable types, as Unity's JsonUtility writes and reads them.
	public static class JsonUtility {
		public static string ToJson(object o) => ToJson(o, false);
		public static string ToJson(object o, bool pretty) {
			if (o == null) return "";
			var sb = new StringBuilder();
			Write(sb, o);
			return pretty ? JsonSerializer.Serialize(JsonDocument.Parse(sb.ToString()).RootElement, new JsonSerializerOptions { WriteIndented = true }) : sb.ToString();
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type t) {
			if (string.IsNullOrEmpty(json)) return t.IsValueType ? Activator.CreateInstance(t) : null;
			object o = New(t);
			Read(JsonDocument.Parse(json).RootElement, ref o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object o) => Read(JsonDocument.Parse(json).RootElement, ref o);
		// A class without a parameterless constructor is made without one, as Unity's serializer does.
		static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		static IEnumerable<FieldInfo> Fields(Type t) {
			var l = new List<FieldInfo>();
			for (var b = t; b != null && b != typeof(object) && b != typeof(MonoBehaviour); b = b.BaseType)
				l.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
			return l;
		}
		static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Object).IsAssignableFrom(t)) return false;
			return (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly) && t.Namespace != "System" && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void Write(StringBuilder sb, object v) {
			switch (v) {
				case null: sb.Append("null"); return;
				case string s: sb.Append(JsonSerializer.Serialize(s)); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
				case Enum e: sb.Append(Convert.ToInt64(e)); return;
				case char c: sb.Append((int)c); return;
				case IList list:
					sb.Append('[');
					for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
					sb.Append(']');
					return;
			}
			if (v.GetType().IsPrimitive || v is decimal) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			sb.Append('{');
			bool first = true;
			foreach (var f in Fields(v.GetType())) {
				if (!first) sb.Append(',');
				first = false;
				sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
				var fv = f.GetValue(v);
				if (fv == null && f.FieldType == typeof(string)) fv = "";
				else if (fv == null && f.FieldType.IsArray) fv = Array.CreateInstance(f.FieldType.GetElementType(), 0);
				else if (fv == null && !f.FieldType.IsValueType) fv = typeof(IList).IsAssignableFrom(f.FieldType) ? Activator.CreateInstance(f.FieldType) : New(f.FieldType);
				Write(sb, fv);
			}
			sb.Append('}');
		}

		static void Read(JsonElement e, ref object o) {
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Fields(o.GetType()))
				if (e.TryGetProperty(f.Name, out var p)) {
					var cur = f.GetValue(o);
					f.SetValue(o, Value(p, f.FieldType, cur));
				}
		}

		static object Value(JsonElement p, Type t, object cur) {
			if (t == typeof(string)) return p.ValueKind == JsonValueKind.String ? p.GetString() : p.ValueKind == JsonValueKind.Null ? null : p.ToString();
			if (t == typeof(bool)) return p.ValueKind == JsonValueKind.True || p.ValueKind == JsonValueKind.Number && p.GetDouble() != 0;
			if (t.IsEnum) return p.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, p.GetInt64()) : Enum.Parse(t, p.GetString());
			if (t.IsPrimitive) return p.ValueKind == JsonValueKind.Number ? Convert.ChangeType(t == typeof(float) || t == typeof(double) ? (object)p.GetDouble() : p.GetDecimal(), t, CultureInfo.InvariantCulture) : Activator.CreateInstance(t);
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				if (p.ValueKind != JsonValueKind.Array) return cur;
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = p.EnumerateArray().Select(x => Value(x, et, null)).ToList();
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in items) l.Add(x);
				return l;
			}
			if (p.ValueKind != JsonValueKind.Object) return cur;
			object o = cur ?? New(t);
			Read(p, ref o);
			return o;
		}
	}

	public static class Social {
		// What the game asked the platform, in order (the tests read it).
		public static readonly List<string> requests = new List<string>();
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> done) => Active.ReportScore(score, board, done);
		public static void ReportProgress(string id, double progress, Action<bool> done) => Active.ReportProgress(id, progress, done);
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms {
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
	public interface IUserProfile { string userName { get; } string id { get; } bool isFriend { get; } UserState state { get; } Texture2D image { get; } }
	public interface ILocalUser : IUserProfile {
		void Authenticate(Action<bool> done);
		void Authenticate(Action<bool, string> done);
		bool authenticated { get; }
		bool underage { get; }
		IUserProfile[] friends { get; }
	}
	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> done);
		void ReportProgress(string id, double progress, Action<bool> done);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
	}

	// The device's game service: signed in when the setting (env var GAME_SIGNED_IN=1, or signedIn) says so.
	public class Local : ISocialPlatform {
		public static bool signedIn;
		public ILocalUser localUser { get; } = new Impl.LocalUser();
		public void ReportScore(long score, string board, Action<bool> done) { Social.requests.Add("ReportScore " + board + " " + score); done?.Invoke(localUser.authenticated); }
		public void ReportProgress(string id, double progress, Action<bool> done) { Social.requests.Add("ReportProgress " + id + " " + progress); done?.Invoke(localUser.authenticated); }
		public void ShowLeaderboardUI() { Social.requests.Add("ShowLeaderboardUI"); Console.WriteLine("[leaderboard]"); }
		public void ShowAchievementsUI() => Social.requests.Add("ShowAchievementsUI");
	}
}

namespace UnityEngine.SocialPlatforms.Impl {
	public class UserProfile : IUserProfile {
		public string userName { get; protected set; } = "";
		public string id { get; protected set; } = "0";
		public bool isFriend { get; protected set; }
		public UserState state { get; protected set; } = UserState.Offline;
		public Texture2D image { get; protected set; }
	}
	public class LocalUser : UserProfile, ILocalUser {
		public bool authenticated { get; private set; }
		public bool underage => false;
		public IUserProfile[] friends => new IUserProfile[0];
		public void Authenticate(Action<bool> done) => Authenticate((ok, err) => done?.Invoke(ok));
		public void Authenticate(Action<bool, string> done) {
			Social.requests.Add("Authenticate");
			authenticated = Local.signedIn;
			if (authenticated) { id = "local-player"; userName = "Player"; state = UserState.Online; }
			done?.Invoke(authenticated, authenticated ? null : "not signed in");
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter {
	public class GameCenterPlatform : Local {
	}
}

namespace UnityEngine.Profiling {
	/// <summary>
	/// This Profiler has no members, unlike Unity's, which offers BeginSample and EndSample.
	/// </summary>
	public static class Profiler { }
}

namespace UnityEngine.Analytics {
	/// <summary>
	/// This AnalyticsEvent has no members, unlike Unity's, whose static methods send analytics
	/// events.
	/// </summary>
	public static class AnalyticsEvent { }
}

namespace UnityEngine.SpatialTracking {
	// The device's pose driver: puts the camera at the device's pose (which the AR device stand-in sets) each frame.
	public class TrackedPoseDriver : MonoBehaviour {
		public static Vector3 devicePosition;
		public static Quaternion deviceRotation = Quaternion.identity;

		void Update() {
			transform.localPosition = devicePosition;
			transform.localRotation = deviceRotation;
		}
	}
}

namespace UnityEngine.AI {
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct NavMeshHit {
		public Vector3 position, normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public class NavMeshPath {
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public struct OffMeshLinkData {
		public bool activated;
		public Vector3 startPos, endPos;
		public OffMeshLink offMeshLink;
	}

	public class OffMeshLink : Behaviour {
		public Transform startTransform, endTransform;
		public bool activated = true;
	}


	// The walkable surface is the flat floor y = floorHeight, everywhere; paths are straight lines.
	public static class NavMesh {
		public const int AllAreas = -1;
		public static float floorHeight;
		static readonly List<string> areas = new List<string> { "Walkable", "Not Walkable", "Jump" };
		/// <summary>
		/// An unknown name is added and given the next index in this stub, while Unity returns -1
		/// for an area name it doesn't know.
		/// </summary>
		public static int GetAreaFromName(string n) { if (!areas.Contains(n)) areas.Add(n); return areas.IndexOf(n); }
		internal static Vector3 OnFloor(Vector3 p) => new Vector3(p.x, floorHeight, p.z);
		public static bool SamplePosition(Vector3 p, out NavMeshHit hit, float maxDistance, int mask) {
			Vector3 f = OnFloor(p);
			float d = Math.Abs(p.y - floorHeight);
			hit = new NavMeshHit { position = f, normal = Vector3.up, distance = d, mask = 1, hit = d <= maxDistance };
			return hit.hit;
		}
		public static bool Raycast(Vector3 a, Vector3 b, out NavMeshHit hit, int mask) {
			hit = new NavMeshHit { position = OnFloor(b), normal = Vector3.up, distance = (OnFloor(b) - OnFloor(a)).magnitude, mask = 1 };
			// This Raycast never reports a hit, while Unity returns true when the line is blocked
			// on the navigation mesh.
			return false;
		}
		public static bool CalculatePath(Vector3 a, Vector3 b, int mask, NavMeshPath path) {
			path.corners = new[] { OnFloor(a), OnFloor(b) };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	// Walks straight to its destination at its speed; the engine moves it once a frame.
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f, stoppingDistance, radius = 0.5f, height = 2, baseOffset;
		public bool updatePosition = true, updateRotation = true, isStopped;
		public int areaMask = NavMesh.AllAreas;
		Vector3 next, dest;
		bool placed, moving;
		void Place() { if (!placed) { placed = true; next = NavMesh.OnFloor(transform.position); } }
		public Vector3 nextPosition { get { Place(); return next; } set { placed = true; next = value; } }
		public Vector3 destination { get { return moving ? dest : nextPosition; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 d) { Place(); dest = NavMesh.OnFloor(d); moving = true; return true; }
		public bool isOnNavMesh => isActiveAndEnabled;
		public bool isOnOffMeshLink => false;
		public OffMeshLinkData currentOffMeshLinkData => new OffMeshLinkData();
		public NavMeshPath path { get { var p = new NavMeshPath(); NavMesh.CalculatePath(nextPosition, destination, areaMask, p); return p; } }
		public Vector3 velocity { get; set; }
		public bool Warp(Vector3 p) { placed = true; next = NavMesh.OnFloor(p); moving = false; velocity = Vector3.zero; if (updatePosition) transform.position = next; return true; }
		public void Stop() => isStopped = true;
		public void CompleteOffMeshLink() { }
		public bool CalculatePath(Vector3 t, NavMeshPath p) => NavMesh.CalculatePath(nextPosition, t, areaMask, p);
		internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
		public NavMeshAgent() { agents.Add(this); }
		internal static void Tick(float dt) {
			agents.RemoveAll(a => a.destroyed);
			foreach (var a in agents.ToArray()) {
				if (!a.isActiveAndEnabled) continue;
				a.Place();
				if (!a.moving || a.isStopped) { a.velocity = Vector3.zero; continue; }
				Vector3 to = a.dest - a.next;
				if (to.magnitude <= Math.Max(a.stoppingDistance, 1e-4f)) { a.velocity = Vector3.zero; if (a.stoppingDistance <= 0) a.moving = false; continue; }
				Vector3 n = Vector3.MoveTowards(a.next, a.dest, a.speed * dt);
				a.velocity = (n - a.next) / dt;
				a.next = n;
				if (a.updatePosition) a.transform.position = n + Vector3.up * a.baseOffset;
				if (a.updateRotation && to.sqrMagnitude > 1e-8f) a.transform.rotation = Quaternion.LookRotation(to);
			}
		}
	}
}
