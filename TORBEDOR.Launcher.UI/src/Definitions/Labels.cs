// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions
{
    // ReSharper disable once UnusedType.Global

    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global

    internal class Labels
    {
        public const string ApplicationName = "Meldanix RPA Launcher";
        public const string Install = "Install";
        public const string Update = "Update";
        public const string Open = "Open";
        /// <summary>
        /// Lower-case, unlike the other labels.
        /// </summary>
        public const string UpToDate = "up to date";
        public const string Wait = "Wait";
        public const string UpdateAvailable = "Update available";
        public const string NoUpdates = "No updates";
        public const string LatestVersion = "Latest Version";
        /// <summary>
        /// Ends with a space-dash-space separator, so further text can follow directly.
        /// </summary>
        public const string DownloadErrorItemLabel = "Download Error - ";
        /// <summary>
        /// Same text as the marker that PublishProgress treats as a finished file, but that check
        /// uses its own literal, not this constant.
        /// </summary>
        public const string Valid = "Valid";
        public const string InValid = "InValid";
        public const string Never = "Never";
    }
}
