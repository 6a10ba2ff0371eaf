using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Serilog;
using Serilog.Core;
using Serilog.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace TORBEDOR.Logging.Serilog.Base
{
    /// <summary>
    /// Base class for logging. Contains the Microsoft.Extensions.Logging logger.
    /// </summary>
    public class BaseMelSerilogLogger : ILogger
    {
        /// <summary>
        /// Dynamically configurable Serilog level switch.
        /// </summary>
        protected LoggingLevelSwitch LoggingLevelSwitch { get; }
        
        /// <summary>
        /// When the logger is enabled it returns the internal logger. Otherwise it returns a null logger.
        /// </summary>
        protected ILogger InternalLogger
        {
            get
            {
                // NullLogger makes every call a no-op while disabled; the real logger is kept and
                // comes back when re-enabled.
                if (IsEnabled == false)
                {
                    return NullLogger.Instance;
                }

                return _internalLogger;
            }
        }

        /// <summary>
        /// Get or set whether the logger should be enabled or disabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        
        /// <summary>
        /// The internal logger instance.
        /// </summary>
        private ILogger _internalLogger;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseMelSerilogLogger()
        {
            // Information is the initial minimum; derived classes and callers change it through
            // this shared switch.
            LoggingLevelSwitch = new LoggingLevelSwitch(global::Serilog.Events.LogEventLevel.Information);

            // Replaces the process-wide Serilog.Log.Logger on every construction, so the most
            // recently built instance decides global output.
            global::Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(LoggingLevelSwitch)
                .ReadFrom.AppSettings()
                .CreateLogger();

            // Requires Serilog.Log.Logger to be assigned first, because SetLogger derives the
            // internal logger from it.
            SetLogger();
        }
        
        /// <summary>
        /// Writes a log entry with the given log level and exception to the internal logger, if the logger is enabled.
        /// </summary>
        /// <typeparam name="TState">
        /// The type of the TState.
        /// </typeparam>
        /// <param name="logLevel">
        /// The log level.
        /// </param>
        /// <param name="eventId">
        /// An event identifier.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <param name="exception">
        /// The exception.
        /// </param>
        /// <param name="formatter">
        /// The formatter.
        /// </param>
        public void Log<TState>(
            LogLevel logLevel,
            EventId eventId,
            TState state,
            Exception exception,
            Func<TState, Exception, string> formatter)
        {
            InternalLogger.Log(logLevel, eventId, state, exception, formatter);
        }
        
        /// <summary>
        /// Checks if the given <paramref name="logLevel"/> is enabled for the internal logger if the logger is enabled.
        /// </summary>
        /// <param name="logLevel">
        /// The log level.
        /// </param>
        /// <returns>
        /// Returns true if the log level is enabled; otherwise false.
        /// </returns>
        bool ILogger.IsEnabled(
            LogLevel logLevel)
        {
            return InternalLogger.IsEnabled(logLevel);
        }
        
        /// <summary>
        /// Begins a logical operation scope for the internal logger if the logger is enabled.
        /// </summary>
        /// <typeparam name="TState">
        /// The type of the TState.
        /// </typeparam>
        /// <param name="state">
        /// The identifier for the scope.
        /// </param>
        /// <returns>
        /// An IDisposable that ends the logical operation scope on dispose.
        /// </returns>
        public IDisposable BeginScope<TState>(
            TState state)
        {
            return InternalLogger.BeginScope(state);
        }
        
        /// <summary>
        /// Sets the internal logger.
        /// </summary>
        protected void SetLogger()
        {
            // Fixes the source context to LoggerWrapper whichever derived type is in use.
            var providerLogger = global::Serilog.Log.ForContext<LoggerWrapper>();
            // dispose false leaves the global Serilog logger open when the factory is disposed,
            // since other code still uses it.
            var factory = new LoggerFactory().AddSerilog(
                providerLogger,
                dispose: false);
            
            // Replaces the previous internal logger; earlier factories are not disposed.
            _internalLogger = factory.CreateLogger<LoggerWrapper>();
        }
    }
}
