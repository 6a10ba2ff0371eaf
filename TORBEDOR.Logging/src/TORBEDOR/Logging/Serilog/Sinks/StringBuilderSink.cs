/*
 * Sends Serilog events into a text buffer. The extension method builds a
 * MessageTemplateTextFormatter from the template and registers a StringBuilderSink, and each event
 * the sink receives is rendered to a string and handed to LogHelper.AddLogLine.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace TORBEDOR.Logging.Serilog.Sinks
{
    public static class SinkExtensions
    {
        private const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";
        
        public static LoggerConfiguration StringBuilderSink(this global::Serilog.Configuration.LoggerSinkConfiguration loggerConfiguration, string outputTemplate = DefaultOutputTemplate, IFormatProvider formatProvider = null)
        {
            var textFormatter = new global::Serilog.Formatting.Display.MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // Verbose as the sink's restricted level means the sink filters nothing itself; the
            // logger's minimum level still applies.
            return loggerConfiguration.Sink(new StringBuilderSink(textFormatter), LogEventLevel.Verbose);
        }
    }
    
    public class StringBuilderSink : ILogEventSink
    {
        private readonly ITextFormatter _textFormatter;

        public StringBuilderSink(ITextFormatter textFormatter)
        {
            _textFormatter = textFormatter;
        }

        public void Emit(LogEvent logEvent)
        {
            // A fresh writer for each event, so each call passes exactly one rendered event.
            var output = new StringWriter();
            _textFormatter.Format(logEvent, output);
            // The default template ends with {NewLine}, which keeps appended entries on separate
            // lines.
            LogHelper.AddLogLine(output.ToString());
        }
    }
}
