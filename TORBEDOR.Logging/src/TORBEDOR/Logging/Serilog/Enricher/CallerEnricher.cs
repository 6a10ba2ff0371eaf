using System.Diagnostics;
using System.Reflection;
using Serilog.Core;
using Serilog.Events;
using Microsoft.Extensions.Logging;
using TORBEDOR.Logging.Serilog.Base;
using Serilog;
using Serilog.Extensions.Logging;

namespace TORBEDOR.Logging.Serilog.Enricher
{
    /// <summary>
    /// Enriches log events where the property "Caller" is not already set with a string representing the current caller, formatted like "MyNamespace.MyType.MyMethodName(33): ". Where 33 is the line number, if it is known.
    /// </summary>
    /// <remarks>To use this enricher with a logger where several objects forwards log calls it might be needed to cast/assign the caller manually.</remarks>
    public class CallerEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // A caller already given explicitly, as Caller or CustomCaller, is never overwritten.
            if (logEvent.Properties.ContainsKey("Caller") || logEvent.Properties.ContainsKey("CustomCaller"))
                return;

            // Starts a fixed seven frames up to skip enrichment and pipeline frames; frame depth
            // depends on the call path, so changes to the logging chain can shift it.
            int frame = 7;
            var stackFrame = new StackFrame(frame);
            // Walks outward until the first method outside the logging assemblies; if the stack
            // runs out, "<unknown method>" is used.
            while (stackFrame.HasMethod())
            {
                var method = stackFrame.GetMethod();
                var type = method.DeclaringType;
                if (type.Assembly != typeof(SerilogLoggerProvider).Assembly && // Filter out calls from Serilog.Extensions.Logging
                    type.Assembly != typeof(LoggerFactory).Assembly && // Filter out call from Microsoft.Extensions.Logging
                    type.Assembly != typeof(Microsoft.Extensions.Logging.ILogger).Assembly && // Filter out call from Microsoft.Extensions.Logging
                    type.Assembly != typeof(Logger).Assembly && // Filter out call from Serilog.Logger
                    type.Assembly != typeof(BaseMelSerilogLogger).Assembly && // Filter out calls from TORBEDOR.Logging.Serilog.Base.BaseMelSerilogLogger
                    type.Assembly != typeof(LogHelper).Assembly) // Filter out calls from TORBEDOR.Logging.LogHelper
                {
                    // The line number is 0 when unavailable, for example without debug symbols,
                    // and then stays empty: "Ns.Type.Method(): ".
                    var lineNumber = stackFrame.GetFileLineNumber() == 0 ? "" : stackFrame.GetFileLineNumber().ToString();
                    var caller = type.FullName + "." + method.Name + "(" + lineNumber + "): ";
                    logEvent.AddPropertyIfAbsent(new LogEventProperty("Caller", new ScalarValue(caller)));
                    return;
                }

                frame++;
                stackFrame = new StackFrame(frame);
            }

            logEvent.AddPropertyIfAbsent(new LogEventProperty("Caller", new ScalarValue("<unknown method>")));
        }
    }
    
    public static class CallerEnricherConfiguration
    {
        public static LoggerConfiguration WithCaller(
            this global::Serilog.Configuration.LoggerEnrichmentConfiguration enrichmentConfiguration)
        {
            return enrichmentConfiguration.With<CallerEnricher>();
        }
    }
}
