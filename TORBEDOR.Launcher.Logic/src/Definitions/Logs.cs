namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Logging messages for the Logging
    /// </summary>
    internal class Logs
    {
        /// <summary>
        /// Empty; it only reserves a place for info-level messages.
        /// </summary>
        internal class Info
        {
        }
        /// <summary>
        /// Represents error logging messages
        /// </summary>
        internal class Error
        {
            /// <summary>
            /// Connection Failed
            /// </summary>
            public const string ConnectionFailed = "Connection invalid. Can't get latest Launcher version.";
            /// <summary>
            /// Product is not installed
            /// </summary>
            public const string ProductIsNotInstalled = "Product is not installed";
            /// <summary>
            /// Downloaded file is invalid
            /// </summary>
            public const string DownloadedFileIsInvalid = "Downloaded file is invalid";
            /// <summary>
            /// Message if no release exists.
            /// </summary>
            public const string InvalidRelease = "Invalid Release - Nothing to install.";
            /// <summary>
            /// Message formatted for save error.
            /// </summary>
            public const string CouldNotSave = "Could not save {0}.";
            /// <summary>
            /// Error message for could not load section
            /// </summary>
            public const string CouldNotLoadSection = "Could not load config {0} section";
        }

        /// <summary>
        /// Represents warretn logging messages
        /// </summary>
        internal class Warn
        {
            /// <summary>
            /// Vc Redist not installed!
            /// </summary>
            public const string VcRedistNotInstalled = "VcRedist{0} was not installed! Please install VcRedist{0}.";
        }
    }
}
