using Microsoft.Extensions.Logging;

namespace TORBEDOR.Logging.Logging
{
    /// <summary>
    /// A logger that writes through Microsoft.Extensions.Logging and can be reconfigured at run time.
    /// </summary>
    public interface ILoggerWrapper : ILogger, ILogUtil
    {
        /// <summary>
        /// Get or set whether the logger should be enabled or disabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// The file the logger writes to, once set.
        /// </summary>
        string LocalFilePath { get; }

        void SetMinimumLoggingLevel(Microsoft.Extensions.Logging.LogLevel level);

        void SetLocalFilePath(string localFilePath);

        void LogStartUpInformation();
    }
}
