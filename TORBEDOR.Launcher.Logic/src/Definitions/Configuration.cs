namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Tag and attribute names used to build and read the launcher's XML configuration files;
    /// changing one breaks the lookup of files already on disk.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Section names must match the element names written into the configuration files, e.g.
        /// the Development section.
        /// </summary>
        public class Sections
        {
            /// <summary>
            /// Login section tag in configuration
            /// </summary>
            public const string Login = "Login";
            /// <summary>
            /// Settings section tag in configuration
            /// </summary>
            public const string Settings = "Settings";
            /// <summary>
            /// Settings section tag in configuration
            /// </summary>
            public const string SettingsData = "SettingsData";
            /// <summary>
            /// Proxy section tag in configuration
            /// </summary>
            public const string Proxy = "Proxy";
            /// <summary>
            /// Settings section for development
            /// </summary>
            public const string Development = "Development";
        }

        public class Elements
        {
            /// <summary>
            /// Setings unemum for envcironment
            /// </summary>
            public const string Environment = "Environment";
        }

        /// <summary>
        /// 1433 is the standard SQL Server TCP port.
        /// </summary>
        public class DefaultValues
        {
            /// <summary>
            /// Version
            /// </summary>
            public const string Version = "0.0.0.0";
            /// <summary>
            /// Default port value
            /// </summary>
            public const int Port = 1433;
        }

        /// <summary>
        /// These match the standard .NET configuration file element and attribute names, so they
        /// must keep this exact casing.
        /// </summary>
        public class AttributeNames
        {
            /// <summary>
            /// Section name
            /// </summary>
            public const string Section = "section";
            /// <summary>
            /// Attribute name
            /// </summary>
            public const string Name = "name";
            /// <summary>
            /// Type attribute
            /// </summary>
            public const string Type = "type";
            /// <summary>
            /// Configsections tag
            /// </summary>
            public const string ConfigSections = "configSections";
            /// <summary>
            /// Defines a configuration tag
            /// </summary>
            public const string Configuration = "configuration";
        }
    }
}
