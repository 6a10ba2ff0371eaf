// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions
{
    // ReSharper disable once UnusedType.Global

    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global

    internal class Dialogs
    {
        /// <summary>
        /// ShowDialogWithCheckbox passes this to DialogHost.Show; a DialogHost with exactly this
        /// Identifier must be loaded for the dialog to appear.
        /// </summary>
        public const string ShellViewDialogIdentifier = "ShellViewDialog";

        /// <summary>
        /// Dialog title texts.
        /// </summary>
        internal class Titles
        {
            public const string ConnectionFailed = "Connection failed";
            public const string UpdateAvailable = "Update available";
            public const string DownloadFailed = "Download failed";
            public const string Updater = "Starting update";
        }

        /// <summary>
        /// Dialog body texts; "\n" sets manual line breaks. "{0}" and "{1}" are filled with
        /// string.Format, so callers must supply that many arguments or Format throws.
        /// </summary>
        internal class Messages
        {
            public const string CouldNotReachAmServer =
                "Could not reach Meldanix servers.\n\nPlease check your internet\nconnectivity settings and retry.";

            /// <summary>
            /// Begins with a space, which stays in the displayed text.
            /// </summary>
            public const string ConnectionFailed = " Please try again later";
            /// <summary>
            /// {0} takes the version shown after "Version".
            /// </summary>
            public const string UpdateAvailable = "A new update for the RPA Launcher is available: Version {0}.";
            public const string DeleteEnvironment = "Are you sure you want to\ndelete the Environment?";
            public const string EnvironmentNotFound = "Could not find any\nEnvironment Configuration.";
            public const string LookingForChanges = "Looking for changes?";
            public const string OlderReleases = "Looking for older releases?";
            public const string StartupAddException = "The application could not be added to startup";
            public const string StartupRemoveException = "The application could not be removed from startup";
            public const string MissingEnvironment = "Your Environment is missing. Do you want to maintain one?";
            public const string EnterCredentials = "Please enter your email and password.";
            /// <summary>
            /// {0} appears on its own line after the question.
            /// </summary>
            public const string DoYouWantToUninstall = "Are you sure to Uninstall the Product\n{0}?";
            /// <summary>
            /// {0} appears on the second line before "and click Continue."
            /// </summary>
            public const string SaveYourWork = "Please save your work and close the\n{0} and click Continue.";

            /// <summary>
            /// {0} is a line break and {1} the install path; both are filled with string.Format.
            /// </summary>
            public const string AdminRightsNeededForInstall =
                "For this install path:\n{0} \n'{1}' you need admin rights!\n\nDo you want restart the Meldanix RPA Launcher\nwith admin rights?";

            public const string AdminRightsNeededForLoginServiceInstallation =
                "To Install Login Service\nyou need admin rights!\n\nDo you want restart the Meldanix RPA Launcher\nwith admin rights?";

            public const string AdminRightsNeededForUninstall =
                "If you want to uninstall this product,\nyou need administrator rights.\n\nDo you want restart the Meldanix RPA Launcher\nwith admin rights?";

            /// <summary>
            /// {0} is placed just before the word "plugins".
            /// </summary>
            public const string CouldNotFindAnyPlugins = "We could not find any {0} plugins.";

            public const string RepoIsUnavailable =
                "Configuration server unavailable.\n To manage your activity installations in the launcher,\n visit our guide on zendesk and search for Firewall Whitelisting.";

            public const string ProductNotInstalled =
                "{0} is not installed.\n Please install this product to see available plugins.";

            public const string LauncherDownloadFailed = "Failed to auto update.\nPlease download current version from:";
        }

        /// <summary>
        /// Button captions.
        /// </summary>
        internal class Buttons
        {
            public const string Yes = "Yes";
            public const string No = "No";
            public const string Ok = "Ok";
            public const string Cancel = "Cancel";
            public const string Dismiss = "Dismiss";
            public const string Continue = "Continue";
            public const string NotNow = "Not now";
            public const string Install = "Install";
            public const string ViewChangeLog = "View change log";
            /// <summary>
            /// The caption reads "Customer portal" although the constant is named OlderReleases;
            /// callers get the caption text.
            /// </summary>
            public const string OlderReleases = "Customer portal";
        }
    }
}
