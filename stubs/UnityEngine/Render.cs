// Stand-in for Unity's cameras, renderers, materials, textures, meshes, lights, animators, particles and audio: they keep their state and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
using UnityEngine.StandIn;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;
		float HalfH(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfH(l.z);
			return new Vector3(0.5f + l.x / (h * aspect) * 0.5f, 0.5f + l.y / h * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			float h = HalfH(v.z);
			return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		public Ray ViewportPointToRay(Vector3 v) {
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return orthographic ? new Ray(near, transform.forward) : new Ray(transform.position, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
		public void Render() { }
	}


	public class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalFloat(string n, float v) => globals[n] = v;
		public static void SetGlobalInt(string n, int v) => globals[n] = v;
		public static void SetGlobalVector(string n, Vector4 v) => globals[n] = v;
	}

	public class Material : Object {
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public string[] shaderKeywords = new string[0];
		public Material(Shader s) { shader = s; }
		public Material(Material m) { CopyPropertiesFromMaterial(m); shader = m.shader; renderQueue = m.renderQueue; name = m.name; }
		internal Material() { }
		T Get<T>(string n, T d) => props.TryGetValue(n, out var v) && v is T t ? t : d;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string n, Color c) => props[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetFloat(string n, float f) => props[n] = f;
		public float GetFloat(string n) => Get(n, 0f);
		public void SetInt(string n, int i) => props[n] = (float)i;
		public int GetInt(string n) => (int)GetFloat(n);
		public void SetVector(string n, Vector4 v) => props[n] = v;
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureScale(string n, Vector2 v) => props[n + "_ST"] = v;
		public Vector2 GetTextureScale(string n) => Get(n + "_ST", Vector2.one);
		public void SetTextureOffset(string n, Vector2 v) => props[n + "_Offset"] = v;
		public Vector2 GetTextureOffset(string n) => Get(n + "_Offset", Vector2.zero);
		public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); shaderKeywords = m.shaderKeywords.ToArray(); }
		internal override void CopyFrom(Object src, Dictionary<Object, Object> map) { var m = (Material)src; CopyPropertiesFromMaterial(m); shader = m.shader; renderQueue = m.renderQueue; }
	}


	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; set; } = 4;
		public virtual int height { get; set; } = 4;
	}

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
		public Texture2D(int w, int h, TextureFormat f, bool mip) : this(w, h) { }
		internal Texture2D() : this(4, 4) { }
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public void ReadPixels(Rect r, int x, int y, bool mip = true) { }
		public void Apply() { }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		// A blank image: an uncompressed 1-bit-deep-free PNG is not drawn here, so the bytes only carry the size.
		public byte[] EncodeToPNG() => BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)).ToArray();
		internal override void CopyFrom(Object src, Dictionary<Object, Object> map) { var t = (Texture2D)src; width = t.width; height = t.height; pixels = (Color[])t.pixels.Clone(); }
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int w, int h, int depth) { width = w; height = h; }
		internal RenderTexture() { }
		public bool Create() => true;
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r };
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh = new Mesh();
	}

	public class Renderer : Component {
		public bool enabled = true, receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public int sortingOrder;
		public Material[] sharedMaterials = { new Material() };
		bool instanced;
		public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
		// Reading material gives this renderer its own copy, as Unity does.
		public Material material {
			get { if (!instanced) { instanced = true; sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray(); } return sharedMaterial; }
			set { instanced = true; sharedMaterial = value; }
		}
		public Material[] materials { get { var _ = material; return sharedMaterials.ToArray(); } set { instanced = true; sharedMaterials = value.ToArray(); } }
		public bool isVisible => enabled && go.activeInHierarchy;
		public Bounds bounds {
			get { var m = GetComponent<MeshFilter>()?.sharedMesh; var b = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one); return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale)); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[0];
		public float startWidth = 1, endWidth = 1, widthMultiplier = 1;
		public Color startColor = Color.white, endColor = Color.white;
		public bool loop;
		public Gradient colorGradient = new Gradient();
		public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
		public void SetPosition(int i, Vector3 p) => points[i] = p;
		public void SetPositions(Vector3[] p) { positionCount = p.Length; Array.Copy(p, points, p.Length); }
	}

	public class TrailRenderer : Renderer {
		public float time = 5, startWidth = 1, endWidth = 1, widthMultiplier = 1;
		public Color startColor = Color.white, endColor = Color.white;
		public Gradient colorGradient = new Gradient();
		public void Clear() { }
	}


	public struct AnimatorStateInfo {
		internal string state;
		public float normalizedTime { get; internal set; }
		public float length => 1;
		public bool IsName(string n) => state == n || state != null && state.EndsWith("." + n);
	}


	// Keeps its parameters and the state last played; normalizedTime runs one unit a second at speed 1.
	public class Animator : Behaviour {
		readonly Dictionary<string, object> ps = new Dictionary<string, object>();
		string state;
		float playedAt;
		public float speed = 1;
		public void SetBool(string n, bool v) => ps[n] = v;
		public bool GetBool(string n) => ps.TryGetValue(n, out var v) && v is bool b && b;
		public void SetFloat(string n, float v) => ps[n] = v;
		public void SetFloat(string n, float v, float damp, float dt) => ps[n] = v;
		public float GetFloat(string n) => ps.TryGetValue(n, out var v) && v is float f ? f : 0;
		public void SetTrigger(string n) => ps[n] = true;
		public void ResetTrigger(string n) => ps.Remove(n);
		public void Play(string s, int layer = -1, float t = 0) { state = s; playedAt = Time.time - t; }
		public void CrossFade(string s, float d, int layer = -1, float t = 0) => Play(s, layer, t);
		public void Update(float dt) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, normalizedTime = (Time.time - playedAt) * speed };
	}

	public enum WrapMode { Default, Once, Loop = 2, PingPong = 4, ClampForever = 8 }
	public class AnimationClip : Object { public float length = 1; public WrapMode wrapMode; }
	public class AnimationState { public float time, speed = 1, normalizedTime, weight; public WrapMode wrapMode; public string name; public float length = 1; }

	public class Animation : Behaviour, System.Collections.IEnumerable {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;
		float playedAt;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public AnimationState this[string n] => states.TryGetValue(n, out var s) ? s : states[n] = new AnimationState { name = n };
		public bool isPlaying => playing != null && Time.time - playedAt < this[playing].length / Math.Max(1e-4f, this[playing].speed);
		public bool IsPlaying(string n) => playing == n && isPlaying;
		public bool Play() => Play(clip != null ? clip.name : "default");
		public bool Play(string n) { playing = n; playedAt = Time.time; return true; }
		public void CrossFade(string n, float f = 0.3f) => Play(n);
		public void Stop() => playing = null;
		public System.Collections.IEnumerator GetEnumerator() => states.Values.GetEnumerator();
	}


	public class ParticleSystem : Component {
		[Serializable] public class MinMaxGradient {
			public Color color;
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
		}
		[Serializable] public class MainModule {
			public MinMaxGradient startColor = Color.white;
			public float duration = 5;
			public bool loop = true;
		}
		public MainModule main = new MainModule();
		bool playing, paused;
		float playedAt;
		int count;
		public bool isPlaying => playing && !paused && (main.loop || Time.time - playedAt < main.duration);
		public bool isStopped => !isPlaying && !paused;
		public bool IsAlive(bool withChildren = true) => isPlaying;
		public float time => Time.time - playedAt;
		public void Play(bool withChildren = true) { playing = true; paused = false; playedAt = Time.time; if (withChildren) foreach (var p in Kids()) p.Play(false); }
		public void Stop(bool withChildren = true) { playing = paused = false; if (withChildren) foreach (var p in Kids()) p.Stop(false); }
		public void Pause(bool withChildren = true) { paused = true; if (withChildren) foreach (var p in Kids()) p.Pause(false); }
		public void Clear(bool withChildren = true) => count = 0;
		public void Simulate(float t, bool withChildren = true, bool restart = true) { }
		IEnumerable<ParticleSystem> Kids() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
	}

	public struct ParticleCollisionEvent { public Vector3 intersection, normal, velocity; }

	public class AudioClip : Object {
		public float length = 1;
		public int samples => (int)(length * frequency);
		public int frequency = 44100, channels = 1;
		public static AudioClip Create(string n, int samples, int ch, int freq, bool stream) => new AudioClip { name = n, frequency = freq, length = (float)samples / freq };
	}


	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, maxDistance = 500, time;
		public bool loop;
		float playedAt = float.NegativeInfinity;
		bool playing;
		// The clips played, in order (the tests may read them).
		public static readonly List<string> played = new List<string>();
		public bool isPlaying => playing && (loop || Time.time - playedAt < (clip != null ? clip.length : 0) / Math.Max(1e-4f, Math.Abs(pitch)));
		public void Play() { playing = true; playedAt = Time.time; if (clip != null) played.Add(clip.name); }
		public void PlayOneShot(AudioClip c, float v = 1) { if (c != null) played.Add(c.name); }
		public void Stop() => playing = false;
		public void Pause() => playing = false;
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v = 1) { if (c != null) played.Add(c.name); }
	}

}

namespace UnityEngine.Rendering {
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
