// Stand-in for UnityEngine.Application (Unity engine): scene loading (asks the host's scene table, see
// Host.SceneSource), quitting (stops the host's loop), paths, platform facts and the log callback.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class Application
	{
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>Writes a log line to the console (warnings and errors to stderr) and tells listeners.</summary>
		internal static void Report(string condition, string stackTrace, LogType type)
		{
			switch (type)
			{
				case LogType.Log: Console.Out.WriteLine(condition); break;
				case LogType.Warning: Console.Out.WriteLine("Warning: " + condition); break;
				default: Console.Error.WriteLine(type + ": " + condition + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace)); break;
			}
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		public static string loadedLevelName { get { return s_loadedLevelName; } }

		/// <summary>At the end of the frame: destroys the scene's objects (except DontDestroyOnLoad ones)
		/// and makes the objects the host lists for that scene.</summary>
		public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, false, null); }
		public static void LoadLevelAdditive(string name) { PlayerLoop.RequestLoad(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.RequestLoad(levelName, true, op);
			return op;
		}

		/// <summary>Stops the host's loop after the current frame.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.RequestStop();
		}

		/// <summary>Nothing is opened; the address is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The language of the machine's UI culture (English when unknown).</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "es": return SystemLanguage.Spanish;
					case "it": return SystemLanguage.Italian;
					case "pt": return SystemLanguage.Portuguese;
					case "ru": return SystemLanguage.Russian;
					case "ja": return SystemLanguage.Japanese;
					case "zh": return SystemLanguage.Chinese;
					case "ko": return SystemLanguage.Korean;
					case "nl": return SystemLanguage.Dutch;
					case "pl": return SystemLanguage.Polish;
					default: return SystemLanguage.English;
				}
			}
		}

		/// <summary>The project's data root: the folder holding Resources/ (see Resources.cs).</summary>
		public static string dataPath { get { return Resources.ProjectRoot; } }
		/// <summary>UNITY_PERSISTENT_DATA_PATH if set, else "PersistentData" in the working directory.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.CurrentDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
