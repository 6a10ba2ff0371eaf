/*
 * Routes every log call to one logger held in a static field, so a single Initialize call affects
 * all callers and a later call replaces it. Error, Warn and Info only forward to the Log methods.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using TORBEDOR.Logging.Logging;

namespace TORBEDOR.Logging
{
    /// <summary>
    /// The static logging facade every folder logs through. It hands each entry on to the logger
    /// given to <see cref="Initialize"/>; before that, entries are dropped.
    /// </summary>
    public static class LogHelper
    {
        private static ILoggerWrapper _logger;

        public static void Initialize(ILoggerWrapper logger)
        {
            _logger = logger;
        }

        public static void LogError(string message)
        {
            // Passing the text as the {Message} argument, not as the template, keeps braces in it
            // from being read as placeholders.
            _logger?.LogError("{Message}", message);
        }

        public static void LogWarning(string message)
        {
            _logger?.LogWarning("{Message}", message);
        }

        public static void LogInformation(string message)
        {
            _logger?.LogInformation("{Message}", message);
        }

        /// <summary>
        /// A call with only a message binds to the one-argument overload, Info included, so caller
        /// details are logged only when the caller passes more arguments.
        /// </summary>
        public static void LogInformation(
            string message,
            [CallerFilePath] string file = "",
            [CallerMemberName] string member = "",
            [CallerLineNumber] int line = 0)
        {
            _logger?.LogInformation("{File} {Member}({Line}): {Message}", file, member, line, message);
        }

        public static void Error(string message)
        {
            LogError(message);
        }

        public static void Error(string format, params object[] args)
        {
            // Formats before the null check, so a bad format string throws even with no logger;
            // Error("{0} of {1}", "a", "b") logs "a of b".
            LogError(string.Format(format, args));
        }

        public static void Warn(string message)
        {
            LogWarning(message);
        }

        public static void Info(string message)
        {
            LogInformation(message);
        }

        public static void Debug(string message)
        {
            _logger?.LogDebug("{Message}", message);
        }

        public static void AddLogLine(string text)
        {
            _logger?.AddLogLine(text);
        }
    }
}
