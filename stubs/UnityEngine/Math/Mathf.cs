// Stand-in for UnityEngine.Mathf (Unity engine): float maths helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Min(params int[] values) { int m = values.Length > 0 ? values[0] : 0; foreach (int v in values) if (v < m) m = v; return m; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Max(params int[] values) { int m = values.Length > 0 ? values[0] : 0; foreach (int v in values) if (v > m) m = v; return m; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f) delta -= 360f;
			return delta;
		}
		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * Clamp01(t); }
		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }
		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
		}

		/// <summary>Smooth 2D noise in [0, 1] (a gradient noise; not Unity's table).</summary>
		public static float PerlinNoise(float x, float y)
		{
			int x0 = FloorToInt(x), y0 = FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			float u = Fade(fx), v = Fade(fy);
			float n00 = Grad(x0, y0, fx, fy), n10 = Grad(x0 + 1, y0, fx - 1f, fy);
			float n01 = Grad(x0, y0 + 1, fx, fy - 1f), n11 = Grad(x0 + 1, y0 + 1, fx - 1f, fy - 1f);
			float n = LerpUnclamped(LerpUnclamped(n00, n10, u), LerpUnclamped(n01, n11, u), v);
			return Clamp01(0.5f + n * 0.7071f);
		}
		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
		static float Grad(int ix, int iy, float dx, float dy)
		{
			unchecked
			{
				uint h = (uint)(ix * 374761393 + iy * 668265263);
				h = (h ^ (h >> 13)) * 1274126177u;
				h ^= h >> 16;
				float angle = (h & 0xffff) / 65536f * 2f * PI;
				return (float)Math.Cos(angle) * dx + (float)Math.Sin(angle) * dy;
			}
		}
	}
}
