namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes all status messages
    /// </summary>
    public class Status
    {
        /// <summary>
        /// String representation of the status messages.
        /// </summary>
        public const string Waiting = "Waiting";
        /// <summary>
        /// These values may be shown or compared as text, so changing one can change behaviour that
        /// matches on it.
        /// </summary>
        public const string InProgress = "In Progress";
        public const string Finished = "Finished";
        public const string Validating = "Validating";
        public const string Installing = "Install";
        public const string Uninstalling = "Uninstall";
        public const string Valid = "Valid";
        public const string Restarting = "Restarting";
        public const string Downloading = "Download";
        public const string Configuring = "Configure";
        public const string Failed = "Failed";
        public const string FileFinished = "FileFinished";
        public const string Updating = "Update";
        public const string CreatingKit = "Creating Kit";
        /// <summary>
        /// Activating a license on  the RipCord web App.
        /// </summary>
        public const string Activating = "Activating";
    }
}
