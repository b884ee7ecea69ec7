// Stand-in for UnityEngine.Debug (Unity engine): Log/LogWarning/LogError/LogException write to the console
// and reach Application.logMessageReceived; drawing does nothing.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Application.Report(text, "", type);
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
