// Part of the Unity engine stand-in: what the host (the Unity player executable) does natively, for the
// stand-in's host (stubs/Player) and tests: the scene table hook, running frames, stopping, resetting.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static class Host
	{
		/// <summary>An object of a scene: its path from the scene root ("Camera/SplashTextFrench"), active
		/// state, tag, layer and the components it carries. Objects on the path before it are made blank.</summary>
		public class SceneObject
		{
			public string Path;
			public bool Active = true;
			public string Tag;
			public string Layer;
			public Type[] Components;
			/// <summary>Field values for its components, read from a scene file.</summary>
			public List<Setting> Settings = new List<Setting>();

			public SceneObject(string path, params Type[] components) { Path = path; Components = components; }
		}

		/// <summary>A value for a component's field (text as in a prefab file, see PrefabLoader.cs).</summary>
		public class Setting
		{
			public Type Component;
			public string Field;
			public string Value;
			public bool Append;
		}

		/// <summary>Reads a scene file: objects by path from their scene root, with components and field
		/// values, in the prefab file format (see PrefabLoader.cs).</summary>
		public static SceneObject[] ReadSceneFile(string path) { return PrefabLoader.Parse(path, false).ToArray(); }

		/// <summary>Asked by Application.LoadLevel for the objects of a scene; null stops the run.</summary>
		public static Func<string, SceneObject[]> SceneSource;

		/// <summary>Component types (and their subclasses) never made blank on a placeholder: they are
		/// only where the scene table puts them (the scenes' root scripts).</summary>
		public static HashSet<Type> StrictComponentTypes = new HashSet<Type>();

		/// <summary>Game seconds per frame (Time.deltaTime before timeScale).</summary>
		public static float FrameTime
		{
			get { return Time.s_step; }
			set { Time.s_step = value; }
		}

		static bool s_stopRequested;
		static List<Exception> s_exceptions = new List<Exception>();

		/// <summary>True once Application.Quit was called or a scene could not be loaded.</summary>
		public static bool StopRequested { get { return s_stopRequested; } }
		public static void RequestStop() { s_stopRequested = true; }

		/// <summary>Exceptions thrown by scripts' messages and coroutines (each is also logged).</summary>
		public static IList<Exception> Exceptions { get { return s_exceptions; } }
		internal static void RecordException(Exception e) { s_exceptions.Add(e); }

		/// <summary>Loads the first scene now (as the player does at start-up).</summary>
		public static void LoadFirstScene(string name) { PlayerLoop.LoadNow(name, false); }

		/// <summary>Runs one frame.</summary>
		public static void Step() { PlayerLoop.Step(); }

		/// <summary>Runs frames until a stop is requested, or maxFrames frames (0: no limit) or maxSeconds
		/// of unscaled game time (0: no limit; a pause, timeScale 0, counts) have passed. When paced, each frame lasts FrameTime of real time.
		/// Returns the number of frames run.</summary>
		public static int Run(int maxFrames, float maxSeconds, bool paced)
		{
			int frames = 0;
			Stopwatch watch = Stopwatch.StartNew();
			while (!s_stopRequested)
			{
				if (maxFrames > 0 && frames >= maxFrames) break;
				if (maxSeconds > 0f && Time.realtimeSinceStartup >= maxSeconds) break;
				PlayerLoop.Step();
				frames++;
				if (paced)
				{
					double due = frames * (double)Time.s_step * 1000.0;
					double wait = due - watch.Elapsed.TotalMilliseconds;
					if (wait > 0) Thread.Sleep((int)wait);
				}
			}
			return frames;
		}

		/// <summary>Destroys every object, clears pending work, time and the stop request.</summary>
		public static void Reset()
		{
			PlayerLoop.Reset();
			s_stopRequested = false;
			s_exceptions.Clear();
		}
	}
}
