namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes and defines all files that we need to deal with
    /// </summary>
    public class Files
    {
        /// <summary>
        /// Exposes and defines all file names that we need to deal with
        /// </summary>
        public class Names
        {
            /// <summary>
            /// Name of the console application
            /// </summary>
            public const string CommandConsole = "cmd.exe";
            /// <summary>
            /// Name of the console application
            /// </summary>
            public const string LatestVersionXml = "LatestVersion.xml";
            /// <summary>
            /// Name of the rpa component mapping
            /// </summary>
            public const string ComponentProductCodes = "RPA_Components_ProductCodes.csv";
            /// <summary>
            /// x86 Visual C redist name
            /// </summary>
            public const string VcRedistX86 = "vc_redist.x86.exe";
            /// <summary>
            /// x64 Visual C redist name
            /// </summary>
            public const string VcRedistX64 = "vc_redist.x64.exe";
            /// <summary>
            /// Name of the RollOut Kit Installer executable
            /// </summary>
            public const string RollOutKitInstallerExecutable = "AM.Launcher.RollOutKitInstaller.exe";
            /// <summary>
            /// Name of the RollOut Kit Installer configuration
            /// </summary>
            public const string RollOutKitInstallerConfig = "AM.Launcher.RollOutKitInstaller.exe.config";
            /// <summary>
            /// Name of the Activities library
            /// </summary>
            public const string ActivitiesLibrary = "AM.Launcher.Activities.dll";
            /// <summary>
            /// Name of the CoreCrypt library
            /// </summary>
            public const string CoreCrypt = "AM.Core.Crypt.dll";
            /// <summary>
            /// Name of the RollOut Kit Installer configuration
            /// </summary>
            public const string RollOutKitConfiguration = "RollOutKitConfiguration.xml";
            /// <summary>
            /// Name of the default power shell RollOut Kit Installer archive
            /// </summary>
            public const string RollOutKitInstallerDefault = "RollOutKitInstaller.zip";
            /// <summary>
            /// Name of the configuration file
            /// </summary>
            public const string LauncherConfiguration = "LauncherConfiguration.config";
            /// <summary>
            /// Name of the deprecated configuration file
            /// </summary>
            public const string LauncherConfigurationXml = "LauncherConfiguration.xml";
            /// <summary>
            /// Name of the environment configuration file
            /// </summary>
            public const string EnvironmentsConfiguration = "EnvironmentsConfiguration.config";
            /// <summary>
            /// Name of the environment deprecated configuration file
            /// </summary>
            public const string EnvironmentsConfigurationXml = "EnvironmentsConfiguration.xml";
            /// <summary>
            /// The log file name.
            /// </summary>
            public const string Log = "launcher.log";
            /// <summary>
            /// The configuration file name
            /// </summary>
            public const string ConfigFilename = "config.xml";
           /// <summary>
           /// The configuration schema file name
           /// </summary>
            public const string SchemaDefinitionFilename = "plugin_config.xsd";
        }
    }
}
