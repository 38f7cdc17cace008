// Stand-in for Unity's physics: sphere, box and capsule colliders with real geometry, ray and sphere casts, overlaps, trigger and collision messages, rigidbodies moving by velocity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine {
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum ForceMode { Force, Acceleration, Impulse = 1, VelocityChange = 2 }

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }

	public class Collision {
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.attachedRigidbody;
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}


	public abstract class Collider : Component {
		public bool enabled = true, isTrigger;
		Rigidbody srb;
		public Rigidbody attachedRigidbody { get { Sync(); return srb; } }
		internal bool Live => enabled && !destroyed && go.activeInHierarchy;
		// Shape as a segment with a radius (sphere, capsule) or an oriented box.
		internal virtual bool IsBox => false;
		internal virtual void ShapeSegment(out Vector3 a, out Vector3 b, out float r) { a = b = transform.position; r = 0; }
		internal virtual void ShapeBox(out Vector3 c, out Quaternion q, out Vector3 half) { c = transform.position; q = transform.rotation; half = Vector3.zero; }
		// The world shape, taken again only when a transform, a collider's values or the hierarchy changed.
		int stamp = -1, built = -1, seen = -1;
		Vector3 sa, sb, sh;
		Quaternion sq;
		float sr;
		internal void Changed() { stamp = -1; Engine.moves++; }
		void Sync() {
			if (seen == Engine.moves && built == Engine.structure) return;
			seen = Engine.moves;
			if (built != Engine.structure) { built = Engine.structure; srb = GetComponentInParent<Rigidbody>(); stamp = -1; }
			int w = transform.WorldStamp();
			if (stamp == w) return;
			stamp = w;
			if (IsBox) ShapeBox(out sa, out sq, out sh); else ShapeSegment(out sa, out sb, out sr);
			sbounds = ShapeBounds();
		}
		internal void Segment(out Vector3 a, out Vector3 b, out float r) { Sync(); a = sa; b = sb; r = sr; }
		internal void Box(out Vector3 c, out Quaternion q, out Vector3 half) { Sync(); c = sa; q = sq; half = sh; }
		Bounds sbounds;
		public Bounds bounds { get { Sync(); return sbounds; } }
		Bounds ShapeBounds() {
			if (IsBox) {
				Vector3 x = sq * new Vector3(sh.x, 0, 0), y = sq * new Vector3(0, sh.y, 0), z = sq * new Vector3(0, 0, sh.z);
				return new Bounds(sa, 2 * new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z)));
			}
			var bd = new Bounds(sa, Vector3.zero);
			bd.Encapsulate(sb);
			bd.Expand(2 * sr);
			return bd;
		}
		public Vector3 ClosestPoint(Vector3 p) {
			if (IsBox) return Geometry.ClosestOnBox(this, p);
			Segment(out var a, out var b, out var r);
			Vector3 s = Geometry.ClosestOnSegment(a, b, p), d = p - s;
			return d.magnitude <= r ? p : s + d.normalized * r;
		}
		public bool Raycast(Ray ray, out RaycastHit hit, float max) => Geometry.Cast(this, ray, 0, max, out hit);
	}

	public class SphereCollider : Collider {
		Vector3 c;
		float rad = 0.5f;
		public Vector3 center { get { return c; } set { c = value; Changed(); } }
		public float radius { get { return rad; } set { rad = value; Changed(); } }
		internal override void ShapeSegment(out Vector3 a, out Vector3 b, out float r) {
			a = b = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class CapsuleCollider : Collider {
		Vector3 c;
		float rad = 0.5f, h = 2;
		int dir = 1;
		public Vector3 center { get { return c; } set { c = value; Changed(); } }
		public float radius { get { return rad; } set { rad = value; Changed(); } }
		public float height { get { return h; } set { h = value; Changed(); } }
		public int direction { get { return dir; } set { dir = value; Changed(); } }
		internal override void ShapeSegment(out Vector3 a, out Vector3 b, out float r) {
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[direction] = 1;
			float sa = Math.Abs(s[direction]), sr = Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
			r = radius * sr;
			float half = Math.Max(0, height * sa / 2 - r);
			Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
			a = c - d; b = c + d;
		}
	}

	public class BoxCollider : Collider {
		Vector3 c, sz = Vector3.one;
		public Vector3 center { get { return c; } set { c = value; Changed(); } }
		public Vector3 size { get { return sz; } set { sz = value; Changed(); } }
		internal override bool IsBox => true;
		internal override void ShapeBox(out Vector3 c, out Quaternion q, out Vector3 half) {
			c = transform.TransformPoint(center); q = transform.rotation;
			Vector3 s = transform.lossyScale;
			half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
		}
	}

	// A mesh collider is its mesh's bounding box.
	public class MeshCollider : Collider {
		Mesh m;
		public Mesh sharedMesh { get { return m; } set { m = value; Changed(); } }
		/// <summary>
		/// convex is never read, so a mesh collider is the same box whether convex or not. Unity
		/// tests a non-convex mesh collider against its triangles.
		/// </summary>
		public bool convex;
		internal override bool IsBox => true;
		internal override void ShapeBox(out Vector3 c, out Quaternion q, out Vector3 half) {
			Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			c = transform.TransformPoint(b.center); q = transform.rotation;
			half = Vector3.Scale(b.extents, transform.lossyScale);
			half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public float mass = 1, drag;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f, ForceMode m = ForceMode.Force) {
			if (isKinematic) return;
			velocity += m == ForceMode.Impulse ? f / mass : m == ForceMode.VelocityChange ? f : m == ForceMode.Acceleration ? f * Time.fixedDeltaTime : f / mass * Time.fixedDeltaTime;
		}
		/// <summary>
		/// The mode is ignored here and the torque is only divided by mass. Unity applies the mode
		/// and the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 t, ForceMode m = ForceMode.Force) { if (!isKinematic) angularVelocity += t / mass; }
		public void AddExplosionForce(float force, Vector3 at, float radius, float up = 0, ForceMode m = ForceMode.Force) {
			Vector3 d = position - at;
			if (d.magnitude > radius) return;
			AddForce((d.normalized + Vector3.up * up).normalized * force * (1 - d.magnitude / radius), m);
		}
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4, AllLayers = ~0, IgnoreRaycastLayer = 4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool queriesHitTriggers = true;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset() { ignored.Clear(); contacts = new Dictionary<(Collider, Collider), bool>(); gravity = new Vector3(0, -9.81f, 0); }
		static int listed = -1;
		static List<Collider> colliders;
		internal static List<Collider> All() {
			if (listed != Engine.structure) {
				listed = Engine.structure;
				colliders = new List<Collider>();
				foreach (var g in Engine.SceneObjects()) if (g.activeInHierarchy) foreach (var c in g.components) if (c is Collider col) colliders.Add(col);
			}
			return colliders;
		}
		static bool Pass(Collider c, int mask, QueryTriggerInteraction q) =>
			c.enabled && !c.destroyed && (mask & (1 << c.gameObject.layer)) != 0 && (!c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 dir, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			var ray = new Ray(origin, dir);
			var r = new List<RaycastHit>();
			foreach (var c in All()) {
				if (!Pass(c, mask, q)) continue;
				Bounds b = c.bounds;
				b.Expand(2 * radius);
				// The hits are sorted nearest first here, whereas Unity gives the hits of
				// RaycastAll and SphereCastAll in no set order.
				if ((b.Contains(origin) || b.IntersectRay(ray, out float d) && d <= max) && Geometry.Cast(c, ray, radius, max, out var h)) r.Add(h);
			}
			return r.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 dir, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCastAll(origin, 0, dir, max, mask, q);
		public static RaycastHit[] RaycastAll(Ray ray, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCastAll(ray.origin, 0, ray.direction, max, mask, q);
		public static int RaycastNonAlloc(Vector3 origin, Vector3 dir, RaycastHit[] results, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			var all = RaycastAll(origin, dir, max, mask, q);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastNonAlloc(ray.origin, ray.direction, results, max, mask, q);
		public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCast(origin, 0, dir, out hit, max, mask, q);
		public static bool Raycast(Vector3 origin, Vector3 dir, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCast(origin, 0, dir, out _, max, mask, q);
		public static bool Raycast(Ray ray, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCast(ray.origin, 0, ray.direction, out hit, max, mask, q);
		public static bool Raycast(Ray ray, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCast(ray.origin, 0, ray.direction, out _, max, mask, q);
		public static bool Linecast(Vector3 a, Vector3 b, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(a, b - a, (b - a).magnitude, mask, q);
		public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(a, b - a, out hit, (b - a).magnitude, mask, q);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 dir, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			var all = SphereCastAll(origin, radius, dir, max, mask, q);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float max = float.PositiveInfinity, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => SphereCast(ray.origin, radius, ray.direction, out hit, max, mask, q);
		public static Collider[] OverlapSphere(Vector3 p, float r, int mask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
			All().Where(c => Pass(c, mask, q) && (c.bounds.ClosestPoint(p) - p).sqrMagnitude <= r * r && Geometry.Overlap(c, p, p, r)).ToArray();
		public static bool CheckSphere(Vector3 p, float r, int mask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => OverlapSphere(p, r, mask, q).Length > 0;
		public static Collider[] OverlapBox(Vector3 c, Vector3 half, Quaternion rot = default, int mask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) {
			if (rot == default(Quaternion)) rot = Quaternion.identity;
			return All().Where(col => Pass(col, mask, q) && Geometry.OverlapBox(col, c, rot, half)).ToArray();
		}
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) {
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		// One fixed step: rigidbodies move by their velocity (stopping on solid colliders), then contacts send their messages.
		internal static void Simulate(float dt) {
			var all = All().Where(c => c.enabled && !c.destroyed).ToList();
			foreach (var rb in all.Select(c => c.attachedRigidbody).Where(r => r != null && !r.isKinematic).Distinct().ToArray()) {
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
				Vector3 d = rb.velocity * dt;
				var own = rb.GetComponentsInChildren<Collider>().Where(c => !c.isTrigger).ToArray();
				if (own.Length > 0 && d != Vector3.zero) {
					Bounds b = own[0].bounds;
					// The sweep stands in a sphere inside the first non-trigger collider's bounds
					// for the whole body. Unity sweeps the body's actual colliders.
					float r = Math.Min(b.extents.x, Math.Min(b.extents.y, b.extents.z)) * 0.9f;
					var ray = new Ray(b.center, d);
					foreach (var c in all) if (!c.isTrigger && !own.Contains(c) && !ignored.Contains((own[0], c)) && Geometry.Cast(c, ray, r, d.magnitude, out var h) && h.distance < d.magnitude) {
						d = d.normalized * h.distance;
						// A blocked body only loses the part of its velocity along the hit normal.
						// It pushes nothing, does not bounce and is not moved out of overlaps,
						// whereas Unity's solver resolves contacts and exchanges momentum between
						// bodies.
						rb.velocity -= Vector3.Project(rb.velocity, h.normal);
					}
				}
				rb.transform.position += d;
				// angularVelocity never decays here, since this stub has no angular drag. Unity
				// damps it with angularDrag, which is 0.05 by default.
				if (rb.angularVelocity != Vector3.zero) rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
			}
			all = All().Where(c => c.enabled && !c.destroyed).ToList();
			var now = new Dictionary<(Collider, Collider), bool>();
			var bodies = all.Where(c => c.attachedRigidbody != null && c.attachedRigidbody.detectCollisions).ToArray();
			foreach (var a in bodies) {
				Bounds ab = a.bounds;
				foreach (var b in all) {
					if (a == b || !ab.Intersects(b.bounds) || now.ContainsKey((b, a)) || a.attachedRigidbody == b.attachedRigidbody || ignored.Contains((a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Collisions need a body that physics moves; triggers fire for kinematic bodies too.
					if (!trigger && a.attachedRigidbody.isKinematic && (b.attachedRigidbody == null || b.attachedRigidbody.isKinematic)) continue;
					if (Geometry.Overlap(a, b)) now[(a, b)] = trigger;
				}
			}
			var old = contacts;
			contacts = now;
			foreach (var kv in now) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, old.ContainsKey(kv.Key) || old.ContainsKey((kv.Key.Item2, kv.Key.Item1)) ? "Stay" : "Enter");
			foreach (var kv in old) if (!now.ContainsKey(kv.Key) && !now.ContainsKey((kv.Key.Item2, kv.Key.Item1)) && kv.Key.Item1.Live && kv.Key.Item2.Live) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
		}

		static void Send(Collider a, Collider b, bool trigger, string phase) {
			Tell(a, b, trigger, phase);
			Tell(b, a, trigger, phase);
		}

		static void Tell(Collider self, Collider other, bool trigger, string phase) {
			object arg = other;
			// Only one contact point is given, and its normal is left at zero. Unity fills in the
			// contact normals and may report several contact points.
			if (!trigger) arg = new Collision { collider = other, relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero), contacts = new[] { new ContactPoint { point = other.ClosestPoint(self.bounds.center), thisCollider = self, otherCollider = other } } };
			string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
			var targets = new List<GameObject> { self.gameObject };
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (var g in targets) foreach (var mb in g.GetComponents<MonoBehaviour>()) if (!mb.destroyed && self.Live) Engine.Call(mb, msg, arg);
		}
	}

	static class Geometry {
		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p) {
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}
		internal static Vector3 ClosestOnBox(Collider c, Vector3 p) { c.Box(out var ctr, out var q, out var h); return ClosestOnBox(ctr, q, h, p); }
		static Vector3 ClosestOnBox(Vector3 ctr, Quaternion q, Vector3 h, Vector3 p) {
			Vector3 l = Quaternion.Inverse(q) * (p - ctr);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return ctr + q * l;
		}
		// Distance between a segment and a box, by alternating projections (both are convex).
		static float BoxDistance(Vector3 ctr, Quaternion q, Vector3 h, Vector3 a, Vector3 b) {
			Vector3 p = (a + b) / 2, onC = ClosestOnBox(ctr, q, h, p);
			for (int i = 0; i < 8; i++) { p = ClosestOnSegment(a, b, onC); onC = ClosestOnBox(ctr, q, h, p); }
			return (p - onC).magnitude;
		}
		static float Distance(Collider c, Vector3 a, Vector3 b) {
			if (c.IsBox) { c.Box(out var ctr, out var q, out var h); return BoxDistance(ctr, q, h, a, b); }
			c.Segment(out var ca, out var cb, out var cr);
			SegSeg(a, b, ca, cb, out var s1, out var s2);
			return Math.Max(0, (s1 - s2).magnitude - cr);
		}
		static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2) {
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
			if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
			if (a < 1e-12f) { s = 0; t = Mathf.Clamp01(f / e); }
			else {
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f) { t = 0; s = Mathf.Clamp01(-c / a); }
				else {
					float b = Vector3.Dot(d1, d2), den = a * e - b * b;
					s = den > 1e-12f ? Mathf.Clamp01((b * f - c * e) / den) : 0;
					t = (b * s + f) / e;
					if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); } else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s; c2 = p2 + d2 * t;
		}
		internal static bool Overlap(Collider c, Vector3 a, Vector3 b, float r) => Distance(c, a, b) <= r;
		internal static bool Overlap(Collider x, Collider y) {
			if (!x.IsBox) { x.Segment(out var a, out var b, out var r); return Overlap(y, a, b, r); }
			if (!y.IsBox) return Overlap(y, x);
			x.Box(out var c, out var q, out var h);
			return OverlapBox(y, c, q, h);
		}
		// Separating axis test of two oriented boxes (a sphere or capsule is tested against the box directly).
		internal static bool OverlapBox(Collider col, Vector3 c, Quaternion q, Vector3 h) {
			if (!col.IsBox) {
				col.Segment(out var a, out var b, out var r);
				return BoxDistance(c, q, h, a, b) <= r;
			}
			col.Box(out var c2, out var q2, out var h2);
			Vector3[] A = { q * Vector3.right, q * Vector3.up, q * Vector3.forward }, B = { q2 * Vector3.right, q2 * Vector3.up, q2 * Vector3.forward };
			var axes = new List<Vector3>(A.Concat(B));
			foreach (var u in A) foreach (var v in B) { var x = Vector3.Cross(u, v); if (x.sqrMagnitude > 1e-8f) axes.Add(x.normalized); }
			Vector3 t = c2 - c;
			foreach (var ax in axes) {
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += h[i] * Math.Abs(Vector3.Dot(A[i], ax)); rb += h2[i] * Math.Abs(Vector3.Dot(B[i], ax)); }
				if (Math.Abs(Vector3.Dot(t, ax)) > ra + rb) return false;
			}
			return true;
		}

		// A ray (radius 0) or swept sphere against a collider; a ray that starts inside does not hit it, as in Unity.
		internal static bool Cast(Collider c, Ray ray, float radius, float max, out RaycastHit hit) {
			hit = default;
			float t;
			Vector3 n;
			if (c.IsBox) {
				c.Box(out var ctr, out var q, out var h);
				h += Vector3.one * radius;
				Quaternion iq = Quaternion.Inverse(q);
				Vector3 o = iq * (ray.origin - ctr), d = iq * ray.direction;
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				int axis = 0;
				for (int i = 0; i < 3; i++) {
					if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > h[i]) return false; continue; }
					float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
					if (a > b) { float s = a; a = b; b = s; }
					if (a > t0) { t0 = a; axis = i; }
					t1 = Math.Min(t1, b);
				}
				if (t0 > t1 || t0 < 0) return false;
				t = t0;
				Vector3 ln = Vector3.zero;
				ln[axis] = -Math.Sign(d[axis]);
				n = q * ln;
			} else {
				c.Segment(out var a, out var b, out var r);
				r += radius;
				if ((ray.origin - ClosestOnSegment(a, b, ray.origin)).magnitude < r) return false;
				if (!CapsuleRay(ray, a, b, r, out t)) return false;
				Vector3 p = ray.GetPoint(t);
				n = (p - ClosestOnSegment(a, b, p)).normalized;
			}
			if (t > max) return false;
			hit = new RaycastHit { distance = t, normal = n, point = ray.GetPoint(t) - n * radius, collider = c };
			return true;
		}

		static bool SphereRay(Ray ray, Vector3 c, float r, out float t) {
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
			t = -b - (float)Math.Sqrt(Math.Max(0, disc));
			return disc >= 0 && t >= 0;
		}

		static bool CapsuleRay(Ray ray, Vector3 a, Vector3 b, float r, out float best) {
			best = float.PositiveInfinity;
			if (SphereRay(ray, a, r, out var ta)) best = ta;
			if (SphereRay(ray, b, r, out var tb)) best = Math.Min(best, tb);
			Vector3 ax = b - a;
			float len = ax.magnitude;
			if (len > 1e-6f) {
				ax /= len;
				Vector3 o = ray.origin - a, d = ray.direction;
				Vector3 op = o - ax * Vector3.Dot(o, ax), dp = d - ax * Vector3.Dot(d, ax);
				float A = dp.sqrMagnitude, B = 2 * Vector3.Dot(op, dp), C = op.sqrMagnitude - r * r, disc = B * B - 4 * A * C;
				if (A > 1e-12f && disc >= 0) {
					float t = (-B - (float)Math.Sqrt(disc)) / (2 * A);
					float s = Vector3.Dot(o + d * t, ax);
					if (t >= 0 && s >= 0 && s <= len) best = Math.Min(best, t);
				}
			}
			return !float.IsPositiveInfinity(best);
		}
	}
}
