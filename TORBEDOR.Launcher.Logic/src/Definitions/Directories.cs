namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes default paths for productive system
    /// </summary>
    public class Directories
    {
        /// <summary>
        /// The default paths.
        /// </summary>
        /// <seealso cref="AM.Launcher.Logic.Definitions.Directories" />
        public class DefaultPaths
        {
            /// <summary>
            /// The default path for single application installation.
            /// </summary>
            public const string DefaultApplicationInstallation = @"C:\Meldanix RPA\Meldanix RPA Launcher";
            /// <summary>
            /// The default ensemble installation.
            /// </summary>
            public const string Ensemble = @"C:\Meldanix RPA";
            /// <summary>
            /// The Configuration default path
            /// </summary>
            public static readonly string Configuration = System.IO.Path.Combine("ZalveZo", "Configuration");
            /// <summary>
            /// The logs default path
            /// </summary>
            public const string Logs = "ZalveZo" + @"\" + "Launcher" + @"\" + "Logs";
        }

        /// <summary>
        /// The names for Directories.
        /// </summary>
        /// <seealso cref="AM.Launcher.Logic.Definitions.Directories" />
        public class Names
        {
            /// <summary>
            /// The name of the Updater folder.
            /// </summary>
            public const string Updater = "Updater";

            /// <summary>
            /// The name for the activities folder
            /// </summary>
            public const string Activities = "Activities";

            /// <summary>
            /// The name for the Libraries folder.
            /// </summary>
            public const string Libraries = "Libraries";

            /// <summary>
            /// The name of the Modules folder.
            /// </summary>
            public const string Modules = "Modules";

            /// <summary>
            /// The name of the Installer folder
            /// </summary>
            public const string RollOutKitInstaller = "Installer";

            /// <summary>
            /// The name of the roll out kit installer folder
            /// </summary>
            public const string RollOutKitFileInstaller = "RollOutKitInstaller";

            /// <summary>
            /// The name of the roll out kit archive folder. Contains archived roll out kits
            /// </summary>
            public const string RollOutKitFileArchive = "RollOutKitArchive";

            /// <summary>
            /// The name of the Modules folder.
            /// </summary>
            public const string RollOutKit = "RollOutKit";

            /// <summary>
            /// The name of the Downloads directory
            /// </summary>
            public const string Downloads = "Downloads";

            /// <summary>
            /// The name of the temp directory
            /// </summary>
            public const string Temp = "temp";
            /// <summary>
            /// The name of the Plugin directory
            /// </summary>
            public const string Plugins = "Plugins";
            /// <summary>
            /// The name for the logs folder.
            /// </summary>
            public const string Logs = "Logs";
        }

        /// <summary>
        /// Windows specific environment variables.
        /// </summary>
        public class EnvironmentVariables
        {
            /// <summary>
            /// The path to the User's personal directory. Example: C:\Users\System
            /// </summary>
            public const string UserProfile = "USERPROFILE";
        }
    }
}
