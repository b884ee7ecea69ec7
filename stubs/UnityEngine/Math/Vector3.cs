// Stand-in for UnityEngine.Vector3 (Unity engine): a 3D float vector with real maths.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1E-05f;
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public float this[int index]
		{
			get { switch (index) { case 0: return x; case 1: return y; case 2: return z; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
			set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }
		public void Normalize() { this = Normalize(this); }
		public void Scale(Vector3 scale) { x *= scale.x; y *= scale.y; z *= scale.z; }

		public static Vector3 Normalize(Vector3 value)
		{
			float mag = value.magnitude;
			return mag > kEpsilon ? value / mag : zero;
		}
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(a, b, t); }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		public static float Angle(Vector3 from, Vector3 to)
		{
			float denom = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denom < 1E-15f) return 0f;
			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / denom, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqr = Dot(onNormal, onNormal);
			if (sqr < Mathf.Epsilon) return zero;
			return onNormal * Dot(vector, onNormal) / sqr;
		}
		/// <summary>Spherical interpolation of direction and linear interpolation of length.</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float magA = a.magnitude, magB = b.magnitude;
			if (magA < kEpsilon || magB < kEpsilon) return LerpUnclamped(a, b, t);
			Vector3 na = a / magA, nb = b / magB;
			float dot = Mathf.Clamp(Dot(na, nb), -1f, 1f);
			float theta = (float)Math.Acos(dot) * t;
			Vector3 rel = nb - na * dot;
			Vector3 dir;
			if (rel.sqrMagnitude < 1E-12f)
			{
				dir = dot > 0f ? na : Quaternion.AngleAxis(180f * t, Orthogonal(na)) * na;
			}
			else
			{
				rel.Normalize();
				dir = na * (float)Math.Cos(theta) + rel * (float)Math.Sin(theta);
			}
			return dir * Mathf.LerpUnclamped(magA, magB, t);
		}
		static Vector3 Orthogonal(Vector3 v)
		{
			Vector3 other = Mathf.Abs(v.x) < 0.9f ? right : up;
			return Cross(v, other).normalized;
		}
		public static void OrthoNormalize(ref Vector3 normal, ref Vector3 tangent)
		{
			normal = Normalize(normal);
			tangent = Normalize(tangent - Project(tangent, normal));
			if (tangent.sqrMagnitude < kEpsilon) tangent = Orthogonal(normal);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Vector3 && Equals((Vector3)other); }
		public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}
}
