// Stand-in for Unity's object model: Object, GameObject, Component, Transform and RectTransform, with the hierarchy, Find, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object {
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => id;
		static bool Dead(Object o) => (object)o == null || o.destroyed;
		// A destroyed object equals null, as in Unity; two objects are equal when they are the same one.
		public static bool operator ==(Object a, Object b) => (object)a == null ? Dead(b) : (object)b == null ? a.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object o) => Destroy(o, 0);
		public static void Destroy(Object o, float t) { if (!Dead(o)) Engine.ScheduleDestroy(o, t); }
		public static void DestroyImmediate(Object o) { if (!Dead(o)) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o) {
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.keep = true;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldStays) where T : Object => (T)Engine.Clone(original, parent, null, null, worldStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t) => Engine.FindObjects(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type t) => Engine.FindObjects(t).ToArray();
		internal virtual void CopyFrom(Object src, Dictionary<Object, Object> map) => Engine.CopyFields(src, this, map, true);
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep, blank, selfActive = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) {
			this.name = name;
			asset = Engine.assetDepth > 0;
			// Every object gets a RectTransform, so UI code finds one wherever the scene builder made it.
			transform = new RectTransform();
			transform.go = this;
			components.Add(transform);
			Engine.objects.Add(this);
			foreach (var t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActiveRecursively(bool v) { foreach (var t in GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(v); }
		public bool activeInHierarchy => selfActive && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);
		internal bool InScene => !transform.root.gameObject.asset;
		public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();
		public void SetActive(bool value) {
			if (selfActive == value) return;
			selfActive = value;
			Engine.Refresh(this);
		}
		public bool CompareTag(string t) => tag == t;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => Engine.AddComponent(this, t, true);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) {
			foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string t) => components.FirstOrDefault(c => c.GetType().Name == t);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool inactive = false) => GetComponentsInChildren<T>(inactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool inactive = false) {
			var r = new List<T>();
			Collect(r, inactive);
			return r.ToArray();
		}
		public void GetComponentsInChildren<T>(List<T> r) { r.Clear(); Collect(r, false); }
		public void GetComponentsInChildren<T>(bool inactive, List<T> r) { r.Clear(); Collect(r, inactive); }
		void Collect<T>(List<T> r, bool inactive) {
			if (!inactive && !activeInHierarchy && !(asset && selfActive)) return;
			r.AddRange(GetComponents<T>());
			foreach (var c in transform.children.ToArray()) c.gameObject.Collect(r, inactive);
		}
		/// <summary>
		/// The search here also finds components on inactive GameObjects, while Unity's
		/// GetComponentInParent with no arguments skips inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
		/// <summary>
		/// The inactive argument is never read, so every ancestor is searched. When it is false,
		/// Unity leaves out components on inactive GameObjects.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool inactive = false) {
			var r = new List<T>();
			for (var t = transform; t != null; t = t.parent) r.AddRange(t.gameObject.GetComponents<T>());
			return r.ToArray();
		}
		/// <summary>
		/// The options argument is never read here, so RequireReceiver and DontRequireReceiver
		/// behave alike. In Unity, RequireReceiver logs an error when no component handles the
		/// message.
		/// </summary>
		public void SendMessage(string method, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) {
			foreach (var c in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(c, method, arg);
		}
		public void SendMessage(string method, SendMessageOptions o) => SendMessage(method, null, o);
		/// <summary>
		/// As with SendMessage, the options argument is never read here.
		/// </summary>
		public void BroadcastMessage(string method, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) {
			foreach (var c in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(c, method, arg);
		}
		public static GameObject Find(string path) {
			bool rooted = path.StartsWith("/");
			foreach (var g in Engine.SceneObjects().ToArray())
				if (g.activeInHierarchy && (!rooted || g.transform.parent == null)) {
					var t = path.Contains('/') ? g.transform.FindPath(path, true) : g.name == path ? g.transform : null;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag. Unity throws a UnityException for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string t) => Engine.SceneObjects().Where(g => g.tag == t && g.activeInHierarchy).ToArray();
		internal override void CopyFrom(Object src, Dictionary<Object, Object> map) { }
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type t) => go.GetComponent(t);
		public Component GetComponent(string t) => go.GetComponent(t);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool inactive = false) => go.GetComponentInChildren<T>(inactive);
		public T[] GetComponentsInChildren<T>(bool inactive = false) => go.GetComponentsInChildren<T>(inactive);
		public void GetComponentsInChildren<T>(List<T> r) => go.GetComponentsInChildren(r);
		public void GetComponentsInChildren<T>(bool inactive, List<T> r) => go.GetComponentsInChildren(inactive, r);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool inactive = false) => go.GetComponentsInParent<T>(inactive);
		public void SendMessage(string method, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessage(method, arg, o);
		public void SendMessage(string method, SendMessageOptions o) => go.SendMessage(method, null, o);
		public void BroadcastMessage(string method, object arg = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(method, arg, o);
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 pos, scl = Vector3.one;
		Quaternion rot = Quaternion.identity;
		// When this transform last changed, for physics to know when a collider moved.
		internal int stamp;
		internal int WorldStamp() => parentT == null ? stamp : Math.Max(stamp, parentT.WorldStamp());
		Vector3 lp { get { return pos; } set { pos = value; stamp = ++Engine.moves; } }
		Vector3 ls { get { return scl; } set { scl = value; stamp = ++Engine.moves; } }
		Quaternion lr { get { return rot; } set { rot = value; stamp = ++Engine.moves; } }
		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value.normalized; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position {
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).normalized; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 TransformPoint(Vector3 p) { p = lp + lr * Vector3.Scale(ls, p); return parentT == null ? p : parentT.TransformPoint(p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			p = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(ls.x == 0 ? 0 : p.x / ls.x, ls.y == 0 ? 0 : p.y / ls.y, ls.z == 0 ? 0 : p.z / ls.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void Translate(Vector3 v, Space s = Space.Self) => position += s == Space.Self ? TransformDirection(v) : v;
		public void Translate(float x, float y, float z, Space s = Space.Self) => Translate(new Vector3(x, y, z), s);
		public void Rotate(Vector3 euler, Space s = Space.Self) {
			Quaternion q = Quaternion.Euler(euler);
			if (s == Space.Self) localRotation = lr * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space s = Space.Self) => Rotate(new Vector3(x, y, z), s);
		public void Rotate(Vector3 axis, float angle, Space s = Space.Self) {
			if (s == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis); else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void LookAt(Vector3 p) => LookAt(p, Vector3.up);
		public void LookAt(Vector3 p, Vector3 up) { if (p != position) rotation = Quaternion.LookRotation(p - position, up); }
		public void LookAt(Transform t) => LookAt(t.position);
		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root => parentT == null ? this : parentT.root;
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldStays) {
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			stamp = ++Engine.moves;
			if (worldStays) {
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
			}
			if (p != null) go.keep = false;
			Engine.Refresh(go);
		}
		/// <summary>
		/// A root transform keeps its place here, because only a parent's children list is
		/// reordered. Unity also reorders root objects among the scene's roots.
		/// </summary>
		public void SetSiblingIndex(int i) { if (parentT == null) return; var c = parentT.children; c.Remove(this); c.Insert(Mathf.Clamp(i, 0, c.Count), this); }
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public Transform Find(string path) => FindPath(path, false);
		internal Transform FindPath(string path, bool self) {
			var parts = path.Trim('/').Split('/');
			Transform t = this;
			int i = 0;
			if (self) { if (parts[0] != name) return null; i = 1; }
			for (; i < parts.Length && t != null; i++) t = t.children.FirstOrDefault(c => c.name == parts[i]);
			return t;
		}
		internal override void CopyFrom(Object src, Dictionary<Object, Object> map) {
			var s = (Transform)src;
			lp = s.lp; lr = s.lr; ls = s.ls;
			Engine.CopyFields(s, this, map, true);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
		/// <summary>
		/// anchoredPosition is just the x and y of localPosition here, whatever the anchors and
		/// pivot are. Unity measures it from the anchor reference point, so the two agree only
		/// while that point lies on the parent's pivot, as with the default centred anchors and
		/// pivot.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 offsetMin { get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); } set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
		public Vector2 offsetMax { get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); } set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
		// The size is the parent's size between the anchors plus sizeDelta; the root canvas is the screen.
		Vector2 Size {
			get {
				Vector2 ps = parentT is RectTransform p ? p.Size : new Vector2(Screen.width, Screen.height);
				return Vector2.Scale(ps, anchorMax - anchorMin) + sizeDelta;
			}
		}
		public Rect rect { get { Vector2 s = Size; return new Rect(-Vector2.Scale(s, pivot), s); } }
	}
}
