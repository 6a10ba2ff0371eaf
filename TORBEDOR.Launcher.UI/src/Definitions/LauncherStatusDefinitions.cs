/*
 * Provides the two predefined launcher statuses, codes 1 and 2; each read creates a new
 * LauncherStatus.
 */
using TORBEDOR.Launcher.Logic.Base.Data;

namespace TORBEDOR.Launcher.UI.Definitions
{
    public static class LauncherStatusDefinitions
    {
        /// <summary>
        /// The third argument is empty here, while the update-server status carries a link.
        /// </summary>
        public static LauncherStatus InternetConnectionNotAvailable =>
            new(1, "No Internet connection, please reconnect.", "");

        public static LauncherStatus UpdateServerNotAvailable =>
            new(2, "Update server unavailable.", "https://docs.rpa-vendor.example/RPA/en_US/22/1/RPAS/RPA_Security.htm");
 
    }
}
