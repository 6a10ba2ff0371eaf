/*
 * Maps Microsoft.Extensions.Logging levels onto Serilog event levels so that a level given in MEL
 * terms can set the Serilog level switch, as LoggerWrapper.SetMinimumLoggingLevel does.
 */
using Serilog.Events;

namespace TORBEDOR.Logging.Serilog.Converter
{
    public static class LogLevelConverter
    {
        public static LogEventLevel ConvertToSerilog(Microsoft.Extensions.Logging.LogLevel level)
        {
            switch (level)
            {
                case Microsoft.Extensions.Logging.LogLevel.Trace:
                    return LogEventLevel.Verbose;

                case Microsoft.Extensions.Logging.LogLevel.Debug:
                    return LogEventLevel.Debug;

                case Microsoft.Extensions.Logging.LogLevel.Information:
                    return LogEventLevel.Information;

                case Microsoft.Extensions.Logging.LogLevel.Warning:
                    return LogEventLevel.Warning;

                case Microsoft.Extensions.Logging.LogLevel.Error:
                    return LogEventLevel.Error;

                case Microsoft.Extensions.Logging.LogLevel.Critical:
                    return LogEventLevel.Fatal;

                case Microsoft.Extensions.Logging.LogLevel.None:
                    // None has no Serilog counterpart, so it maps to one step above Fatal; as a
                    // minimum level this passes no event at all.
                    return LogEventLevel.Fatal + 1;

                default:
                    // Reached only for values outside the named members, such as an integer cast
                    // to LogLevel.
                    throw new System.ArgumentException($"Unknown value. Can't convert log level '{level}'.");
            }
        }
    }
}
