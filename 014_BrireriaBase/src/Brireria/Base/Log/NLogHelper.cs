using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Brireria.Base.Log
{
    /// <summary>
    /// The program's log: one file a day in the folder that Init or UpdateLogPath receives.
    /// </summary>
    public static class NLogHelper
    {
        private const string TargetName = "logfile";
        private static readonly Logger Logger = LogManager.GetLogger("Brireria");
        private static LogLevel _minLevel = LogLevel.Debug;
        private static string _logFolder;

        public static string LogFolder => _logFolder;

        public static void Init(string logFolder)
        {
            UpdateLogPath(logFolder);
        }

        public static void UpdateLogPath(string logFolder)
        {
            _logFolder = logFolder;
            Directory.CreateDirectory(logFolder);
            var config = new LoggingConfiguration();
            var target = new FileTarget(TargetName)
            {
                FileName = Path.Combine(logFolder, "${shortdate}.log"),
                Layout = "${longdate} [${level:uppercase=true}] ${message}${onexception:${newline}${exception:format=tostring}}",
                Encoding = System.Text.Encoding.UTF8
            };
            config.AddRule(_minLevel, LogLevel.Fatal, target);
            LogManager.Configuration = config;
        }

        public static void SetLogLevel(NLogDevel level)
        {
            _minLevel = level switch
            {
                NLogDevel.INFO => LogLevel.Info,
                NLogDevel.WARN => LogLevel.Warn,
                NLogDevel.ERROR => LogLevel.Error,
                _ => LogLevel.Debug
            };
            if (_logFolder != null)
            {
                UpdateLogPath(_logFolder);
            }
        }

        public static void LogDebug(string message, string method = null) => Write(LogLevel.Debug, LogModuleType.Default, message, null, method);

        public static void LogDebug(LogModuleType module, string message, string method = null) => Write(LogLevel.Debug, module, message, null, method);

        public static void LogInfo(string message, string method = null) => Write(LogLevel.Info, LogModuleType.Default, message, null, method);

        public static void LogInfo(LogModuleType module, string message, string method = null) => Write(LogLevel.Info, module, message, null, method);

        public static void LogWarn(string message, string method = null) => Write(LogLevel.Warn, LogModuleType.Default, message, null, method);

        public static void LogWarn(LogModuleType module, string message, string method = null) => Write(LogLevel.Warn, module, message, null, method);

        public static void LogError(string message, Exception exception = null, string method = null) => Write(LogLevel.Error, LogModuleType.Default, message, exception, method);

        public static void LogError(string message, string method) => Write(LogLevel.Error, LogModuleType.Default, message, null, method);

        public static void LogError(LogModuleType module, string message, Exception exception = null, string method = null) => Write(LogLevel.Error, module, message, exception, method);

        public static void LogError(LogModuleType module, string message, string method) => Write(LogLevel.Error, module, message, null, method);

        private static void Write(LogLevel level, LogModuleType module, string message, Exception exception, string method)
        {
            var text = string.IsNullOrEmpty(method) ? $"[{module}] {message}" : $"[{module}] [{method}] {message}";
            Logger.Log(level, exception, text);
        }
    }
}
