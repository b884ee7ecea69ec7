using System;
using System.IO;

/// <summary>
/// Event log kept in a text file, one line per event: time, level and message.
/// </summary>
public static class DebugHelpers
{
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }

    private static readonly object ms_fileLock = new object();

    /// <summary>
    /// The file sits in the temporary folder and grows across runs.
    /// </summary>
    private static string LogFilePath
    {
        get { return Path.Combine(Path.GetTempPath(), "KingdomsEvents.log"); }
    }

    /// <summary>
    /// Logs a rule breach that should never happen. It only logs: the caller decides what to do
    /// next.
    /// </summary>
    public static void LogFatal(string message)
    {
        LogEventToFile(LogLevel.Error, "FATAL " + message);
    }

    /// <summary>
    /// A message over several lines keeps its line breaks. A failed write is ignored, so logging
    /// never stops the game.
    /// </summary>
    public static void LogEventToFile(LogLevel logLevel, string message)
    {
        string line = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " " + logLevel + " " + message + Environment.NewLine;
        lock (ms_fileLock)
        {
            try
            {
                File.AppendAllText(LogFilePath, line);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
