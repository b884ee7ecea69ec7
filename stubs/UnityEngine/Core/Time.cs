// Stand-in for UnityEngine.Time (Unity engine): game time advancing by a fixed step each frame
// (Host.FrameTime, 1/30 s by default); real time is the same simulated clock.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_step = 1f / 30f;
		static float s_time;
		static float s_unscaledTime;
		static float s_deltaTime;
		static float s_levelLoadTime;
		static int s_frameCount;
		static float s_timeScale = 1f;

		internal static void Advance()
		{
			s_frameCount++;
			s_deltaTime = s_step * s_timeScale;
			s_time += s_deltaTime;
			s_unscaledTime += s_step;
		}
		internal static void LevelLoaded() { s_levelLoadTime = s_time; }
		internal static void Reset()
		{
			s_time = s_unscaledTime = s_deltaTime = s_levelLoadTime = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
		}

		public static float time { get { return s_time; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float realtimeSinceStartup { get { return s_unscaledTime; } }
	}
}
