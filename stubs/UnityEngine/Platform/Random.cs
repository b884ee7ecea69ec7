// Stand-in for UnityEngine.Random (Unity engine): a seeded pseudo-random generator (xorshift128, as Unity's).
namespace UnityEngine
{
	public sealed class Random
	{
		static uint s_x, s_y, s_z, s_w;
		static int s_seed;

		static Random() { InitState(0x12345); }

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}
		[System.Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed { get { return s_seed; } set { InitState(value); } }

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y; s_y = s_z; s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		/// <summary>In [0, 1] inclusive.</summary>
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }
		/// <summary>In [min, max] inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
		/// <summary>In [min, max) (min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
	}
}
