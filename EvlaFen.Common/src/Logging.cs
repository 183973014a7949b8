using System;
using System.IO;

namespace EvlaFen.Common
{
  /// <summary>
  /// Writes log lines to one file a day in LoggingFileFolder. A message is written only when the
  /// current level is at or above its own. It never throws, because it is called inside catch
  /// blocks, and it reads nothing from the registry, the configuration or the texts.
  /// </summary>
  public static class Logging
  {
    public enum LogLevelTypes { None = 0, Error = 1, Warning = 2, Info = 3 }

    private static readonly object _Lock = new object();

    /// <summary>
    /// Starts at Error, because the registry logs before the main form reads the stored level.
    /// </summary>
    public static LogLevelTypes LogLevel { get; set; } = LogLevelTypes.Error;

    /// <summary>
    /// The folder holds only log files. It may not exist until the first message is written.
    /// </summary>
    public static string LoggingFileFolder
    {
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvlaFen", "Logs"); }
    }

    public static void LogError(string message) { Write(LogLevelTypes.Error, message); }
    public static void LogWarning(string message) { Write(LogLevelTypes.Warning, message); }
    public static void LogTrace(string message) { Write(LogLevelTypes.Info, message); }

    private static void Write(LogLevelTypes level, string message)
    {
      if (LogLevel < level)
        return;
      try
      {
        lock (_Lock)
        {
          Directory.CreateDirectory(LoggingFileFolder);
          // The file is opened, appended and closed on every write, so it can be read at any time.
          File.AppendAllText(Path.Combine(LoggingFileFolder, string.Format("Log_{0:yyyyMMdd}.txt", DateTime.Now)),
            string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
      }
      catch { }
    }
  }
}
