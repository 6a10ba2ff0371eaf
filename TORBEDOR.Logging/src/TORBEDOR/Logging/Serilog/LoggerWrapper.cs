/*
 * Extends BaseMelSerilogLogger with legacy configuration, a text buffer meant for a database log,
 * a stored screenshot string and level-named shortcuts that forward to the internal logger.
 * SetLocalFilePath rebuilds the global Serilog logger with a file sink and then calls SetLogger so
 * that InternalLogger writes through the new logger. Configure resets the buffer and the
 * screenshot, sets the level and then runs that rebuild. The inherited LoggingLevelSwitch is
 * shared by the base constructor's logger and every rebuilt one, so SetMinimumLoggingLevel takes
 * effect without a rebuild.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text;
using TORBEDOR.Logging.Serilog.Sinks;
using TORBEDOR.Logging.Logging;
using Serilog;
using TORBEDOR.Logging.Serilog.Base;
using TORBEDOR.Logging.Serilog.Converter;
using TORBEDOR.Logging.Serilog.Enricher;
using Microsoft.Extensions.Logging;

namespace TORBEDOR.Logging.Serilog
{
    /// <inheritdoc cref="ILoggerWrapper"/>
    public class LoggerWrapper : BaseMelSerilogLogger, ILoggerWrapper, ILogUtil
    {
        /// <summary>
        /// Null means no screenshot is stored; IsErrorScreenshotSet tests exactly that.
        /// </summary>
        [Obsolete("Error screenshot can be made by TORBEDOR.Core.Protocol.")]
        private string _errorScreenshotBase64;
        
        [Obsolete("Please configure a Serilog file sink instead.")]
        public bool WriteToFile { get; private set; }
        
        /// <summary>
        /// Gates AddLogLine; the constructor turns it on and Configure may turn it off.
        /// </summary>
        public bool WriteToDatabase { get; set; }
        
        public string LocalFilePath { get; private set; }
        
        [Obsolete("Please use the SetMinimumLoggingLevel method if the LogLevel needs to be dynamically switched.")]
        public TORBEDOR.Logging.Logging.LogLevel DefaultLogLevel { get; set; } = TORBEDOR.Logging.Logging.LogLevel.Info;
        
        /// <summary>
        /// Filled by AddLogLine and emptied only by Configure.
        /// </summary>
        private readonly StringBuilder _logForDatabase = new StringBuilder();

        [System.Obsolete("The exception StackTrace is added when adding '{Exception}' to the sinks outputTemplate.")]
        public static string StackTraceToString()
        {
            // Frame 0 is this method, so the loop starts at 1; if GetFrames returns null, the
            // lifted comparison is false and an empty string is returned.
            var log = new StringBuilder(256);
            var callingSteps = new StackTrace().GetFrames();
            for (var i = 1; i < callingSteps?.Length; ++i)
            {
                var callingStep = callingSteps[i].GetMethod();
                var className = callingStep.ReflectedType != null
                    ? callingStep.ReflectedType.Name
                    : string.Empty;
                // A caller Run in class Program gives the line "Program:Run".
                log.AppendLine(className + ":" + callingStep.Name);
            }

            return log.ToString();
        }

        public LoggerWrapper()
        {
            // The base constructor has already installed a global logger from app settings at
            // Information level.
            WriteToDatabase = true;
        }

        [Obsolete("Please use the Serilog configuration instead.")]
        public void Configure(
            bool writeToDb,
            bool writeToLocalFile,
            string localFilePath,
            bool append,
            bool debugMode)
        {
            // Clears the buffered database text and the screenshot before the new settings apply.
            _logForDatabase.Clear();
            ClearErrorScreenshot();
            WriteToDatabase = writeToDb;
            WriteToFile = writeToLocalFile;
            LocalFilePath = localFilePath;
            
            if (debugMode)
            {
                SetMinimumLoggingLevel(Microsoft.Extensions.Logging.LogLevel.Debug);
            }
            else
            {
                SetMinimumLoggingLevel(Microsoft.Extensions.Logging.LogLevel.Information);
            }
            
            // Runs whatever writeToLocalFile is, so a file sink is always added at localFilePath.
            SetLocalFilePath(localFilePath);
        }
        
        public void SetMinimumLoggingLevel(Microsoft.Extensions.Logging.LogLevel level)
        {
            LoggingLevelSwitch.MinimumLevel = LogLevelConverter.ConvertToSerilog(level);
        }

        public void SetLocalFilePath(string localFilePath)
        {
            // Used when app settings give no file output template.
            const string defaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";

            var outputTemplate = System.Configuration.ConfigurationManager.AppSettings["serilog:write-to:File.outputTemplate"];
            
            // Reading the app settings keeps their configured sinks and enrichers, and the shared
            // switch keeps the current minimum level.
            var loggerConfig = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(LoggingLevelSwitch)
                .ReadFrom.AppSettings()
                ;

            if (outputTemplate != null)
                loggerConfig.WriteTo.File(localFilePath, outputTemplate: outputTemplate);
            else
            {
                loggerConfig.WriteTo.File(localFilePath, outputTemplate: defaultOutputTemplate);
            }

            global::Serilog.Log.Logger = loggerConfig.CreateLogger();

            // Must follow the assignment above: SetLogger derives its logger from Log.Logger, so
            // calling it earlier would leave InternalLogger on the previous logger.
            SetLogger();
            
            // Keep reference for itself.
            LocalFilePath = localFilePath;
        }
        
        public string GetLogForDatabase()
        {
            return _logForDatabase.ToString();
        }
        
        [Obsolete("Error screenshot can be made by TORBEDOR.Core.Protocol.")]
        public bool IsErrorScreenshotSet()
        {
            return _errorScreenshotBase64 != null;
        }
        
        [Obsolete("Error screenshot can be made by TORBEDOR.Core.Protocol.")]
        public string GetErrorScreenshot()
        {
            return _errorScreenshotBase64;
        }
        
        [Obsolete("Error screenshot can be made by TORBEDOR.Core.Protocol.")]
        public void SetErrorScreenshot(string screenshotInBase64)
        {
            _errorScreenshotBase64 = screenshotInBase64;
        }
        
        [Obsolete("Error screenshot can be made by TORBEDOR.Core.Protocol.")]
        public void ClearErrorScreenshot()
        {
            _errorScreenshotBase64 = null;
        }
        
        /// <summary>
        /// Text is appended as is, with no separator; callers supply their own line breaks.
        /// </summary>
        public void AddLogLine(string text)
        {
            if (WriteToDatabase == false)
                return;
            _logForDatabase.Append(text);
        }

        public void LogStartUpInformation()
        {
            var startUpInfo = new LoggerStartUpInformation();
            // Goes through InternalLogger, so nothing is written while IsEnabled is false.
            InternalLogger.LogInformation(startUpInfo.SystemInformation);
        }
        
        [Obsolete("Please use implementation of 'Microsoft.Extensions.Logging.ILogger' interface instead.")]
        public void Error(
            string message,
            params object[] args)
        {
            // The message is used as a message template filled from args.
            InternalLogger.LogError(message, args);
        }

        [Obsolete("Please use implementation of 'Microsoft.Extensions.Logging.ILogger' interface instead.")]
        public void Info(
            string message,
            params object[] args)
        {
            InternalLogger.LogInformation(message, args);
        }

        [Obsolete("Please use implementation of 'Microsoft.Extensions.Logging.ILogger' interface instead.")]
        public void Debug(
            string message,
            params object[] args)
        {
            InternalLogger.LogDebug(message, args);
        }

        [Obsolete("Please use implementation of 'Microsoft.Extensions.Logging.ILogger' interface instead.")]
        public void Fatal(
            string message,
            params object[] args)
        {
            // Fatal maps to MEL's Critical level, which the converter turns back into Serilog
            // Fatal.
            InternalLogger.LogCritical(message, args);
        }

        [Obsolete("Please use implementation of 'Microsoft.Extensions.Logging.ILogger' interface instead.")]
        public void Warning(
            string message,
            params object[] args)
        {
            InternalLogger.LogWarning(message, args);
        }

        [Obsolete("Please use Serilogs console sink to write to the console.")]
        public void WriteLine(
            string message,
            [CallerFilePath] string file = "",
            [CallerMemberName] string member = "",
            [CallerLineNumber] int line = 0)
        {
            message = string.Format("{0} {1}({2}): {3}", file, member, line, message);
            Console.WriteLine(message);
        }
    }
}
