// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions;

/// <summary>
/// Notification titles and messages, grouped into nested classes like Dialogs.
/// </summary>
internal class Notifications
{
    internal class Titles
    {
        public const string UpdateService = "Update service";
        public const string ErrorOccurred = "Error occured";
        public const string UpdateInstalledTitle = "Update installed";
    }

    internal class Messages
    {
        public const string AutoUpdateStarted = "Meldanix RPA Launcher auto-update started";
        /// <summary>
        /// {0} is filled with string.Format and comes before "installation failed."
        /// </summary>
        public const string InstallationFailed = "{0} installation failed.";
        public const string UpdateInstalledMessage = "Your Meldanix RPA Launcher has now the latest version";
    }
}
