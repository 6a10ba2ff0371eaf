using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using TORBEDOR.Logging;
using TORBEDOR.Logging.Logging;

namespace AM.Native.Helpers
{
    /// <summary>
    /// Writes facts about the machine and the process to the log.
    /// </summary>
    public sealed class SystemInformationHelper
    {
        private static readonly Lazy<SystemInformationHelper> LazyInstance = new Lazy<SystemInformationHelper>(() => new SystemInformationHelper());

        private SystemInformationHelper()
        {
        }

        /// <summary>
        /// The one helper of the process.
        /// </summary>
        public static SystemInformationHelper Instance => LazyInstance.Value;

        /// <summary>
        /// Logs the system information at the level; detailed adds processors, memory, culture and drives.
        /// </summary>
        public void WriteToLog(LogLevel logLevel, bool detailed)
        {
            var text = new LoggerStartUpInformation().SystemInformation;
            if (detailed)
            {
                var drives = DriveInfo.GetDrives().Where(x => x.IsReady)
                    .Select(x => $"{x.Name} {x.AvailableFreeSpace / (1024 * 1024)} MB free");
                text += $", Processors: {Environment.ProcessorCount}, Working set: {Process.GetCurrentProcess().WorkingSet64 / (1024 * 1024)} MB, " +
                        $"Culture: {CultureInfo.CurrentCulture.Name}, Drives: {string.Join("; ", drives)}";
            }

            switch (logLevel)
            {
                case LogLevel.Debug:
                    LogHelper.Debug(text);
                    break;
                case LogLevel.Info:
                    LogHelper.LogInformation(text);
                    break;
                case LogLevel.Warn:
                    LogHelper.LogWarning(text);
                    break;
                default:
                    LogHelper.LogError(text);
                    break;
            }
        }
    }
}
