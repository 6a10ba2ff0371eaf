using System;

namespace TORBEDOR.Launcher.Util.Exceptions
{
    /// <summary>
    /// A download failed.
    /// </summary>
    public class DownloadException : Exception
    {
        /// <summary>
        /// Creates the exception with its message and cause.
        /// </summary>
        public DownloadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
