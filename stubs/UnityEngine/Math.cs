// Stands in for the Unity engine: vector, rotation, colour and geometry math (UnityEngine namespace).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Implements 2D and 3D vectors, rotations, colours, rectangles, boxes, rays and layer masks in
	/// managed code, plus Mathf and Random helpers. Vector3 and Quaternion build on Mathf for
	/// clamping, degree conversion and SmoothDamp. Random draws from one shared System.Random. The
	/// vector and colour == operators allow a small squared difference, while Equals compares
	/// exactly.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public float this[int i] { get { return i == 0 ? x : y; } set { if (i == 0) x = value; else y = value; } }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Set(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override bool Equals(object o) { return o is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public static float Magnitude(Vector3 v) { return v.magnitude; }
		public Vector3 normalized { get { return Normalize(this); } }
		public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
		public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		/// <summary>
		/// A zero-length vector normalizes to zero, so the dot is 0 and the angle is 90 here, where
		/// Unity's Vector3.Angle returns 0 for a near-zero vector.
		/// </summary>
		public static float Angle(Vector3 a, Vector3 b) { return (float)Math.Acos(Mathf.Clamp(Dot(a.normalized, b.normalized), -1, 1)) * Mathf.Rad2Deg; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 MoveTowards(Vector3 a, Vector3 b, float d) { Vector3 v = b - a; float m = v.magnitude; return m <= d || m == 0 ? b : a + v / m * d; }
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) { return SmoothDamp(current, target, ref velocity, smoothTime, Mathf.Infinity, Time.deltaTime); }
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed) { return SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed, Time.deltaTime); }
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			float vx = velocity.x, vy = velocity.y, vz = velocity.z;
			Vector3 r = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime),
				Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime),
				Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime, maxSpeed, deltaTime));
			velocity = new Vector3(vx, vy, vz);
			return r;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); if (n < 1e-12f) return identity; return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized; float h = angle * Mathf.Deg2Rad * 0.5f; float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		public static Quaternion Euler(float x, float y, float z)
		{
			// Unity's order: around z, then x, then y.
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public Vector3 eulerAngles
		{
			get
			{
				float m01 = 2 * (x * y - w * z), m02 = 2 * (x * z + w * y), m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				float m12 = 2 * (y * z - w * x), m20 = 2 * (x * z - w * y), m22 = 1 - 2 * (x * x + y * y), m00 = 1 - 2 * (y * y + z * z);
				float sx = Mathf.Clamp(-m12, -1, 1);
				float ex = (float)Math.Asin(sx), ey, ez;
				if (Math.Abs(sx) < 0.99999f) { ey = (float)Math.Atan2(m02, m22); ez = (float)Math.Atan2(m10, m11); }
				else { ey = (float)Math.Atan2(-m20, m00); ez = 0; }
				return new Vector3(Norm(ex * Mathf.Rad2Deg), Norm(ey * Mathf.Rad2Deg), Norm(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}
		static float Norm(float a) { a %= 360f; if (a < 0) a += 360f; return a; }
		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized, b = to.normalized; float d = Vector3.Dot(a, b);
			if (d < -0.999999f)
			{
				Vector3 ax = Vector3.Cross(Vector3.right, a); if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, a);
				return AngleAxis(180, ax);
			}
			Vector3 c = Vector3.Cross(a, b);
			Quaternion q = new Quaternion(c.x, c.y, c.z, 1 + d); return Normalized(q);
		}
		static Quaternion Normalized(Quaternion q) { float m = (float)Math.Sqrt(Dot(q, q)); return m < 1e-12f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m); }
		public override bool Equals(object o) { return o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w); }
		public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(params float[] v) { float r = v.Length > 0 ? v[0] : 0; foreach (float f in v) r = Min(r, f); return r; }
		public static float Max(params float[] v) { float r = v.Length > 0 ? v[0] : 0; foreach (float f in v) r = Max(r, f); return r; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
		/// <summary>
		/// No clamp follows, so float rounding can return length itself, for example with a tiny
		/// negative t, where Unity's Repeat clamps into 0 to length.
		/// </summary>
		public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
		public static float DeltaAngle(float a, float b) { float d = Repeat(b - a, 360f); if (d > 180f) d -= 360f; return d; }
		public static float MoveTowards(float a, float b, float d) { return Abs(b - a) <= d ? b : a + Sign(b - a) * d; }
		public static float MoveTowardsAngle(float a, float b, float d) { float delta = DeltaAngle(a, b); if (-d < delta && delta < d) return b; return MoveTowards(a, a + delta, d); }
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime) { return SmoothDamp(current, target, ref velocity, smoothTime, Infinity, Time.deltaTime); }
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * deltaTime, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target, orig = target, maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange); target = current - change;
			float temp = (velocity + omega * change) * deltaTime;
			velocity = (velocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (orig - current > 0f == output > orig) { output = orig; velocity = (output - orig) / deltaTime; }
			return output;
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// NextDouble never reaches 1, so this stays below 1, while Unity's Random.value includes
		/// 1.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		/// <summary>
		/// The result never reaches max here, though Unity's float Range includes both ends.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static Vector2 insideUnitCircle { get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public float this[int i] { get { return i == 0 ? r : i == 1 ? g : i == 2 ? b : a; } set { if (i == 0) r = value; else if (i == 1) g = value; else if (i == 2) b = value; else a = value; } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
		public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
		public static Color operator *(float f, Color x) { return x * f; }
		public static Color operator /(Color x, float f) { return new Color(x.r / f, x.g / f, x.b / f, x.a / f); }
		public static bool operator ==(Color x, Color y) { Color d = x - y; return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public override bool Equals(object o) { return o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte B(float f) { return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255); }
		public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
		public static Color32 Lerp(Color32 x, Color32 y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color32((byte)(x.r + (y.r - x.r) * t), (byte)(x.g + (y.g - x.g) * t), (byte)(x.b + (y.b - x.b) * t), (byte)(x.a + (y.a - x.a) * t));
		}
		public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
	}

	public struct Rect
	{
		float m_x, m_y, m_w, m_h;
		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		public float xMin { get { return m_x; } set { float xm = xMax; m_x = value; m_w = xm - m_x; } }
		public float yMin { get { return m_y; } set { float ym = yMax; m_y = value; m_h = ym - m_y; } }
		public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
		public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }
		public Vector2 center { get { return new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); } set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
		public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get { return new Vector2(m_w, m_h); } set { m_w = value.x; m_h = value.y; } }
		public void Set(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		public static bool operator ==(Rect a, Rect b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object o) { return o is Rect r && this == r; }
		public override int GetHashCode() { return HashCode.Combine(m_x, m_y, m_w, m_h); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
	}

	public struct Bounds
	{
		Vector3 m_center, m_extents;
		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		public Vector3 min { get { return m_center - m_extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_center + m_extents; } set { SetMinMax(min, value); } }
		public void SetMinMax(Vector3 min, Vector3 max) { m_extents = (max - min) * 0.5f; m_center = min + m_extents; }
		public void Encapsulate(Vector3 p)
		{
			Vector3 a = min, b = max;
			SetMinMax(new Vector3(Math.Min(a.x, p.x), Math.Min(a.y, p.y), Math.Min(a.z, p.z)), new Vector3(Math.Max(b.x, p.x), Math.Max(b.y, p.y), Math.Max(b.z, p.z)));
		}
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public bool IntersectRay(Ray ray) { float d; return IntersectRay(ray, out d); }
		public bool IntersectRay(Ray ray, out float distance)
		{
			// slab test; a ray starting inside gives distance 0
			float tmin = 0f, tmax = float.PositiveInfinity; Vector3 a = min, b = max; distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) { if (o < a[i] || o > b[i]) return false; continue; }
				float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			distance = tmin; return true;
		}
		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public override bool Equals(object o) { return o is Bounds b && this == b; }
		public override int GetHashCode() { return HashCode.Combine(m_center, m_extents); }
		public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
	}

	public struct Ray
	{
		Vector3 m_origin, m_direction;
		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
		public override string ToString() { return "Origin: " + m_origin + ", Dir: " + m_direction; }
	}

	public struct LayerMask
	{
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.m_mask = i; return m; }
		// The project's layer names live in its settings, which are not here: built-in names keep their
		// numbers and each other name gets the next free user layer (8..31) the first time it is asked.
		static readonly string[] names = new string[32];
		static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
		/// <summary>
		/// Unity answers -1 for a name missing from the project's settings; here such a name gives
		/// -1 only for null or empty input or once all 24 user layers (8 to 31) are taken.
		/// </summary>
		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			lock (names)
			{
				int i = Array.IndexOf(names, name); if (i >= 0) return i;
				for (i = 8; i < 32; i++) if (names[i] == null) { names[i] = name; return i; }
			}
			return -1;
		}
	}
}
