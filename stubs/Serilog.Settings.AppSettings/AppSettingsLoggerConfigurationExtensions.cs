// Stand-in for the Serilog.Settings.AppSettings package (not served here): ReadFrom.AppSettings()
// reads the "serilog:" keys of the application's appSettings: minimum-level, write-to:File.path
// (with File.outputTemplate) and enrich:with-property:NAME.
using System;
using System.Configuration;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    /// <summary>
    /// Only minimum-level, enrich:with-property and write-to:File.path act in this stub; the real
    /// package also reads other keys, such as serilog:using and write-to keys for sinks other than
    /// File.
    /// </summary>
    public static class AppSettingsLoggerConfigurationExtensions
    {
        private const string Prefix = "serilog:";

        public static LoggerConfiguration AppSettings(this LoggerSettingsConfiguration settingConfiguration)
        {
            var configuration = settingConfiguration.Settings(new AppSettingsSettings());
            return configuration;
        }

        private class AppSettingsSettings : ILoggerSettings
        {
            public void Configure(LoggerConfiguration loggerConfiguration)
            {
                var settings = ConfigurationManager.AppSettings;
                foreach (var key in settings.AllKeys)
                {
                    if (!key.StartsWith(Prefix, StringComparison.Ordinal))
                        continue;
                    var name = key.Substring(Prefix.Length);
                    var value = settings[key];
                    if (name == "minimum-level")
                        loggerConfiguration.MinimumLevel.Is((LogEventLevel)Enum.Parse(typeof(LogEventLevel), value, true));
                    else if (name.StartsWith("enrich:with-property:", StringComparison.Ordinal))
                        loggerConfiguration.Enrich.WithProperty(name.Substring("enrich:with-property:".Length), value);
                    else if (name == "write-to:File.path")
                        loggerConfiguration.WriteTo.File(
                            Environment.ExpandEnvironmentVariables(value),
                            outputTemplate: settings[Prefix + "write-to:File.outputTemplate"] ?? "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}");
                }
            }
        }
    }
}
