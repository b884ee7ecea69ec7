// Stand-in for UnityEngine.Debug (Unity engine): Log/LogWarning/LogError/LogException write to the console
// and reach Application.logMessageReceived; drawing does nothing.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		/// <summary>
		/// The context is ignored here; Unity links the console entry to it.
		/// </summary>
		public static void LogException(Exception exception, Object context)
		{
			Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			Application.Report(text, "", type);
		}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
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
