using System.Collections.Generic;
using TORBEDOR.PluginAssembly;

namespace TORBEDOR.Launcher.Logic.Configuration.ConfigData
{
    /// <summary>
    /// A plug-in found in a product's Plugins folder: its metadata, folder, config entry and load status.
    /// </summary>
    public class InstalledPlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledPlugin" /> class with a load status.
        /// </summary>
        public InstalledPlugin(PluginStatus status, PluginMetadata metadata, string directory, PluginConfig config,
            IEnumerable<InstalledPlugin> dependents)
        {
            Status = status;
            Metadata = metadata;
            Directory = directory;
            Config = config;
            Dependents = dependents;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledPlugin" /> class without a load status.
        /// </summary>
        public InstalledPlugin(PluginMetadata metadata, string directory, PluginConfig config)
            : this(null, metadata, directory, config, null)
        {
        }

        /// <summary>
        /// Gets the load status; null when the plug-in was not loaded.
        /// </summary>
        public PluginStatus Status { get; }

        /// <summary>
        /// Gets the metadata; null when it is invalid or missing.
        /// </summary>
        public PluginMetadata Metadata { get; }

        /// <summary>
        /// Gets the plug-in folder.
        /// </summary>
        public string Directory { get; }

        /// <summary>
        /// Gets the config entry.
        /// </summary>
        public PluginConfig Config { get; }

        /// <summary>
        /// Gets the plug-ins that depend on this one.
        /// </summary>
        public IEnumerable<InstalledPlugin> Dependents { get; }
    }
}
