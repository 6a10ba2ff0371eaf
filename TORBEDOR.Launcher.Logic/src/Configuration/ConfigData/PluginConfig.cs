using System;
using TORBEDOR.Launcher.Logic.Exceptions;

namespace TORBEDOR.Launcher.Logic.Configuration.ConfigData
{
    /// <summary>
    /// The entry of a plug-in in the plug-in config.xml: enabled flag, the version last recorded and
    /// the exception last recorded.
    /// </summary>
    public class PluginConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginConfig" /> class.
        /// </summary>
        public PluginConfig(bool isEnabled, Version previousVersion, PreviousException previousException)
        {
            IsEnabled = isEnabled;
            PreviousVersion = previousVersion;
            PreviousException = previousException;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the plug-in is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the version recorded in the config file before this load; null for a new entry.
        /// </summary>
        public Version PreviousVersion { get; }

        /// <summary>
        /// Gets the exception recorded in the config file before this load; null when none.
        /// </summary>
        public PreviousException PreviousException { get; }
    }
}
