using System.Configuration;

namespace TORBEDOR.Launcher.Logic.Configuration.Sections
{
    /// <summary>
    /// The Settings section of the launcher configuration file: the general settings.
    /// </summary>
    public class SettingsSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets a value indicating whether extended logging is written.
        /// </summary>
        [ConfigurationProperty(nameof(LoggingEnabled), DefaultValue = false)]
        public bool LoggingEnabled
        {
            get => (bool)this[nameof(LoggingEnabled)];
            set => this[nameof(LoggingEnabled)] = value;
        }

        /// <summary>
        /// Gets or sets the root folder the products are installed into.
        /// </summary>
        [ConfigurationProperty(nameof(InstallationPath), DefaultValue = "")]
        public string InstallationPath
        {
            get => (string)this[nameof(InstallationPath)];
            set => this[nameof(InstallationPath)] = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether beta releases are offered.
        /// </summary>
        [ConfigurationProperty(nameof(BetaUpdateEnabled), DefaultValue = false)]
        public bool BetaUpdateEnabled
        {
            get => (bool)this[nameof(BetaUpdateEnabled)];
            set => this[nameof(BetaUpdateEnabled)] = value;
        }

        /// <summary>
        /// Gets or sets the latest launcher version known.
        /// </summary>
        [ConfigurationProperty(nameof(LatestVersion), DefaultValue = "")]
        public string LatestVersion
        {
            get => (string)this[nameof(LatestVersion)];
            set => this[nameof(LatestVersion)] = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether tray notifications are shown.
        /// </summary>
        [ConfigurationProperty(nameof(ShowNotifications), DefaultValue = true)]
        public bool ShowNotifications
        {
            get => (bool)this[nameof(ShowNotifications)];
            set => this[nameof(ShowNotifications)] = value;
        }
    }
}
