// Stand-in for Unity's math types: vectors, quaternions, matrices, colours, rectangles, bounds, planes, rays, Mathf and a seedable Random.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public float this[int i] { get { return i == 0 ? x : y; } set { if (i == 0) x = value; else y = value; } }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 down => new Vector2(0, -1);
		public static Vector2 right => new Vector2(1, 0);
		public static Vector2 left => new Vector2(-1, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public float sqrMagnitude => x * x + y * y;
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize() { this = normalized; }
		public void Set(float x, float y) { this.x = x; this.y = y; }
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float SqrMagnitude(Vector2 a) => a.sqrMagnitude;
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Angle(Vector2 a, Vector2 b) => Vector3.Angle(a, b);
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 MoveTowards(Vector2 a, Vector2 b, float d) { Vector2 v = b - a; float m = v.magnitude; return m <= d || m == 0 ? b : a + v / m * d; }
		public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2;
		public override string ToString() => string.Format("({0:F1}, {1:F1})", x, y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 back => new Vector3(0, 0, -1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize() { this = normalized; }
		public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 Normalize(Vector3 v) => v.normalized;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float SqrMagnitude(Vector3 a) => a.sqrMagnitude;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < 1e-10f ? zero : n * (Dot(v, n) / d); }
		public static float Angle(Vector3 a, Vector3 b) {
			float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
			return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
		}
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
		/// <summary>
		/// Slerp here is the plain clamped Lerp. Unity's Vector3.Slerp turns the direction along
		/// the arc and blends the lengths. Halfway from right to up gives (0.5, 0.5, 0) here, of
		/// length about 0.71, but a unit-length (0.71, 0.71, 0) in Unity.
		/// </summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => Lerp(a, b, t);
		public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d) { Vector3 v = b - a; float m = v.magnitude; return m <= d || m == 0 ? b : a + v / m * d; }
		public static Vector3 SmoothDamp(Vector3 cur, Vector3 target, ref Vector3 vel, float smoothTime) {
			Vector3 r = new Vector3();
			for (int i = 0; i < 3; i++) { float v = vel[i]; r[i] = Mathf.SmoothDamp(cur[i], target[i], ref v, smoothTime); vel[i] = v; }
			return r;
		}
		public static Vector3 RotateTowards(Vector3 cur, Vector3 target, float maxRad, float maxMag) {
			float a = Angle(cur, target) * Mathf.Deg2Rad;
			float m = Mathf.MoveTowards(cur.magnitude, target.magnitude, maxMag);
			if (a < 1e-6f) return target.normalized * m;
			return Quaternion.AngleAxis(Math.Min(a, maxRad) * Mathf.Rad2Deg, Cross(cur, target)) * cur.normalized * m;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		public override string ToString() => string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w = 0) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Vector4 zero => new Vector4();
		public static Vector4 one => new Vector4(1, 1, 1, 1);
		public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
		public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		public static bool operator ==(Vector4 a, Vector4 b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
		/// <summary>
		/// This is an exact comparison. Unity's Vector4 == treats vectors as equal when their
		/// difference has a squared length under 1e-10, as Vector3 == does above.
		/// </summary>
		public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
		public override bool Equals(object o) => o is Vector4 v && this == v;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
		public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
		public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public override string ToString() => string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			axis = axis.normalized;
			if (axis == Vector3.zero) return identity;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		// Unity's order: z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public Vector3 eulerAngles {
			get {
				double X = x, Y = y, Z = z, W = w;
				double m02 = 2 * (X * Z + W * Y), m12 = 2 * (Y * Z - W * X), m22 = 1 - 2 * (X * X + Y * Y);
				double m10 = 2 * (X * Y + W * Z), m11 = 1 - 2 * (X * X + Z * Z), m00 = 1 - 2 * (Y * Y + Z * Z), m20 = 2 * (X * Z - W * Y);
				double sx = Math.Max(-1, Math.Min(1, -m12)), ex = Math.Asin(sx), ey, ez = 0;
				if (Math.Abs(sx) < 0.9999999) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
				else ey = Math.Atan2(-m20, m00);
				return new Vector3(Mathf.Repeat((float)(ex * 180 / Math.PI), 360), Mathf.Repeat((float)(ey * 180 / Math.PI), 360), Mathf.Repeat((float)(ez * 180 / Math.PI), 360));
			}
			set { this = Euler(value); }
		}
		public Quaternion normalized { get { float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w); return m < 1e-9f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static float Angle(Quaternion a, Quaternion b) => (float)Math.Acos(Math.Min(Math.Abs(Dot(a, b)), 1f)) * 2f * Mathf.Rad2Deg;
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			Vector3 f = forward.normalized;
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r == Vector3.zero) r = Vector3.Cross(Vector3.forward, f).normalized;
			Vector3 u = Vector3.Cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float t = m00 + m11 + m22;
			Quaternion q;
			if (t > 0) { float s = (float)Math.Sqrt(t + 1) * 2; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
			else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			else if (m11 > m22) { float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
			else { float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
			return q.normalized;
		}
		public static Quaternion FromToRotation(Vector3 a, Vector3 b) {
			Vector3 c = Vector3.Cross(a, b);
			if (c.sqrMagnitude < 1e-12f) return Vector3.Dot(a, b) >= 0 ? identity : AngleAxis(180, Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up));
			return AngleAxis(Vector3.Angle(a, b), c);
		}
		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
			float d = Dot(a, b);
			if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			if (d > 0.9995f) return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
			double th = Math.Acos(d), s = Math.Sin(th);
			float wa = (float)(Math.Sin((1 - t) * th) / s), wb = (float)(Math.Sin(t * th) / s);
			return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
		/// <summary>
		/// Lerp here is Slerp. Unity's Quaternion.Lerp blends the components linearly and then
		/// normalizes, so the two agree at t of 0 and 1. In between they drift further apart the
		/// further apart the rotations are.
		/// </summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Slerp(a, b, t);
		public static Quaternion RotateTowards(Quaternion a, Quaternion b, float maxDeg) {
			float ang = Angle(a, b);
			return ang == 0 ? b : SlerpUnclamped(a, b, Math.Min(1f, maxDeg / ang));
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
		public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
		public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2 ^ w.GetHashCode() >> 1;
		public override string ToString() => string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color black => new Color(0, 0, 0);
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color blue => new Color(0, 0, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color cyan => new Color(0, 1, 1);
		public static Color magenta => new Color(1, 0, 1);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f);
		public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
		public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		public static Color operator *(Color c, Color d) => new Color(c.r * d.r, c.g * d.g, c.b * d.b, c.a * d.a);
		public static Color operator +(Color c, Color d) => new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
		public static Color operator -(Color c, Color d) => new Color(c.r - d.r, c.g - d.g, c.b - d.b, c.a - d.a);
		public static Color operator /(Color c, float d) => new Color(c.r / d, c.g / d, c.b / d, c.a / d);
		/// <summary>
		/// This is an exact comparison. Unity compares colours by converting them to Vector4, so it
		/// allows the same small tolerance.
		/// </summary>
		public static bool operator ==(Color c, Color d) => c.r == d.r && c.g == d.g && c.b == d.b && c.a == d.a;
		public static bool operator !=(Color c, Color d) => !(c == d);
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
		public override bool Equals(object o) => o is Color c && this == c;
		public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1;
		public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color32 Lerp(Color32 x, Color32 y, float t) => Color.Lerp(x, y, t);
		public static implicit operator Color32(Color c) {
			byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
			return new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
		}
		public override string ToString() => string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}


	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
		public Rect(Vector2 p, Vector2 s) : this(p.x, p.y, s.x, s.y) { }
		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
		public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public Vector2 min => new Vector2(xMin, yMin);
		public Vector2 max => new Vector2(xMax, yMax);
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
	}

	public struct Bounds {
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }
		public void SetMinMax(Vector3 mn, Vector3 mx) { extents = (mx - mn) * 0.5f; center = mn + extents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public void Expand(float a) => extents += Vector3.one * a * 0.5f;
		public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
		public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
		public bool IntersectRay(Ray r) => IntersectRay(r, out _);
		public bool IntersectRay(Ray r, out float dist) {
			float t0 = 0, t1 = float.MaxValue;
			dist = 0;
			for (int i = 0; i < 3; i++) {
				float o = r.origin[i], d = r.direction[i], lo = min[i], hi = max[i];
				if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
				float a = (lo - o) / d, b = (hi - o) / d;
				if (a > b) { float t = a; a = b; b = t; }
				t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
				if (t0 > t1) return false;
			}
			dist = t0;
			return true;
		}
		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}

	public struct Ray {
		Vector3 dir;
		public Vector3 origin;
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 GetPoint(float d) => origin + dir * d;
	}

	public struct Pose {
		public Vector3 position;
		public Quaternion rotation;
		public Pose(Vector3 p, Quaternion r) { position = p; rotation = r; }
		public static Pose identity => new Pose(Vector3.zero, Quaternion.identity);
	}

	public struct Plane {
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 n, Vector3 p) { normal = n.normalized; distance = -Vector3.Dot(normal, p); }
		public Plane(Vector3 n, float d) { normal = n.normalized; distance = d; }
		public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }
		public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
		public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0;
		public bool Raycast(Ray r, out float enter) {
			float v = Vector3.Dot(r.direction, normal), d = -Vector3.Dot(r.origin, normal) - distance;
			if (Math.Abs(v) < 1e-9f) { enter = 0; return false; }
			enter = d / v;
			return enter > 0;
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int f) => Math.Abs(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Acos(float f) => (float)Math.Acos(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Exp(float f) => (float)Math.Exp(f);
		public static float Log(float f) => (float)Math.Log(f);
		public static float Log(float f, float b) => (float)Math.Log(f, b);
		public static float Log10(float f) => (float)Math.Log10(f);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		/// <summary>
		/// An empty array throws IndexOutOfRangeException here, because v[0] is read first. Unity's
		/// Mathf.Min returns 0 when given no values.
		/// </summary>
		public static float Min(params float[] v) { float r = v[0]; foreach (var f in v) r = Math.Min(r, f); return r; }
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		/// <summary>
		/// An empty array throws IndexOutOfRangeException here. Unity's Mathf.Max returns 0 when
		/// given no values.
		/// </summary>
		public static float Max(params float[] v) { float r = v[0]; foreach (var f in v) r = Math.Max(r, f); return r; }
		public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
		public static float Repeat(float t, float len) => Clamp(t - Floor(t / len) * len, 0, len);
		public static float PingPong(float t, float len) { t = Repeat(t, len * 2); return len - Abs(t - len); }
		public static float MoveTowards(float a, float b, float d) => Abs(b - a) <= d ? b : a + Sign(b - a) * d;
		public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime) {
			smoothTime = Math.Max(0.0001f, smoothTime);
			float o = 2f / smoothTime, x = o * Time.deltaTime, e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float ch = cur - target, tmp = (vel + o * ch) * Time.deltaTime;
			vel = (vel - o * tmp) * e;
			float r = target + (ch + tmp) * e;
			if (target - cur > 0 == r > target) { r = target; vel = 0; }
			return r;
		}
		// Smooth 2D value noise in [0, 1].
		public static float PerlinNoise(float x, float y) {
			int xi = FloorToInt(x), yi = FloorToInt(y);
			float xf = x - xi, yf = y - yi, u = xf * xf * (3 - 2 * xf), v = yf * yf * (3 - 2 * yf);
			float H(int i, int j) { uint h = (uint)(i * 374761393 + j * 668265263); h = (h ^ (h >> 13)) * 1274126177; return (h ^ (h >> 16)) / (float)uint.MaxValue; }
			return LerpUnclamped(LerpUnclamped(H(xi, yi), H(xi + 1, yi), u), LerpUnclamped(H(xi, yi + 1), H(xi + 1, yi + 1), u), v);
		}
	}

	public static class Random {
		/// <summary>
		/// Starting from seed 0, every run draws the same sequence. Unity seeds its generator from
		/// an arbitrary value at startup, so its runs differ unless InitState is called.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static float value => (float)rng.NextDouble();
		/// <summary>
		/// NextDouble stays below 1, so max itself never comes out. Unity's float Range can return
		/// max as well as min.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
		public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f); return v.normalized; } }
		public static Quaternion rotation => Quaternion.LookRotation(onUnitSphere, onUnitSphere);
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly System.Collections.Generic.List<string> extra = new System.Collections.Generic.List<string>();
		// Layers the game names get numbers from 8 upward, in the order they are first asked for.
		public static int NameToLayer(string name) {
			int i = Array.IndexOf(names, name);
			if (i >= 0) return i;
			if (string.IsNullOrEmpty(name)) return -1;
			// Unity returns -1 for any name not set up as a layer in the project. Here every new
			// non-empty name gets a layer: the first unknown name gives 8, a second gives 9, and
			// asking for the first again still gives 8.
			if (!extra.Contains(name)) extra.Add(name);
			return 8 + extra.IndexOf(name);
		}
	}

	[Serializable]
	public struct Keyframe {
		public float time, value;
		public Keyframe(float t, float v) { time = t; value = v; }
	}

	[Serializable]
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
		public int length => keys.Length;
		/// <summary>
		/// Values between keys follow straight lines here. Unity evaluates a Hermite curve through
		/// each key's tangents, which this Keyframe lacks. Keys (0,0) and (1,1) built with zero
		/// tangents give Evaluate(0.25) = 0.25 here but 0.15625 in Unity. Curves from Linear, whose
		/// Unity tangents make straight lines, agree.
		/// </summary>
		public float Evaluate(float t) {
			if (keys == null || keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
			return keys[keys.Length - 1].value;
		}
	}

	[Serializable]
	public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
	[Serializable]
	public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

	[Serializable]
	public class Gradient {
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
		public Color Evaluate(float t) {
			Color c = colorKeys[colorKeys.Length - 1].color;
			for (int i = 0; i < colorKeys.Length; i++)
				if (t <= colorKeys[i].time) { c = i == 0 ? colorKeys[0].color : Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, t)); break; }
			float a = alphaKeys[alphaKeys.Length - 1].alpha;
			for (int i = 0; i < alphaKeys.Length; i++)
				if (t <= alphaKeys[i].time) { a = i == 0 ? alphaKeys[0].alpha : Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, Mathf.InverseLerp(alphaKeys[i - 1].time, alphaKeys[i].time, t)); break; }
			c.a = a;
			return c;
		}
	}
}
