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
		[Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
		public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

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
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static bool isLoadingLevel { get { return PlayerLoop.IsLoadingLevel; } }
		public static int levelCount { get { return Host.SceneSource != null ? int.MaxValue : 0; } }

		/// <summary>At the end of the frame: destroys the scene's objects (except DontDestroyOnLoad ones)
		/// and makes the objects the host lists for that scene.</summary>
		public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, false, null); }
		public static void LoadLevel(int index) { LoadLevel(LevelName(index)); }
		public static void LoadLevelAdditive(string name) { PlayerLoop.RequestLoad(name, true, null); }
		public static void LoadLevelAdditive(int index) { LoadLevelAdditive(LevelName(index)); }
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.RequestLoad(levelName, false, op);
			return op;
		}
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.RequestLoad(levelName, true, op);
			return op;
		}
		static string LevelName(int index)
		{
			foreach (System.Collections.Generic.KeyValuePair<string, int> pair in PlayerLoop.LevelIndices)
				if (pair.Value == index) return pair.Key;
			return index.ToString();
		}

		/// <summary>Stops the host's loop after the current frame.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.RequestStop();
		}
		public static void CancelQuit() { }

		/// <summary>Nothing is opened; the address is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "5.6.0f1"; } }
		public static string bundleIdentifier { get { return "com.example.kingdoms"; } }
		public static string productName { get { return "Kingdoms"; } }
		public static string companyName { get { return "Kingdoms"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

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
		public static string streamingAssetsPath { get { return Path.Combine(Resources.ProjectRoot, "StreamingAssets"); } }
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
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
