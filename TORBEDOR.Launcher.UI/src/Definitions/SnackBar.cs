/*
 * Short status texts for the snackbar, covering connectivity, folder lookup, update checks and
 * plugin changes; internal, so only this assembly sees them.
 */
namespace TORBEDOR.Launcher.UI.Definitions
{
    internal class SnackBar
    {
        internal const string ReconnectedToTheInternet = "Reconnected to the Internet";
        internal const string NoInternetConnection = "No Internet Connection";
        internal const string InstallationFolderNotFound = "Installation Folder couldn't be found.";
        internal const string UpdateCheckComplete = "Update Check completed";
        internal const string UpdateSkippedForNow = "Update skipped for now";
        internal const string PluginInstalled = "Plugin installed";
        internal const string PluginUpdated = "Plugin updated";
        internal const string PluginEnabled = "Plugin enabled";
        internal const string PluginDisabled = "Plugin disabled";
    }
}
