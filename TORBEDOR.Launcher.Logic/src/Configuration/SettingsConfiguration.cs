using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TORBEDOR.Launcher.Logic.Configuration.Sections;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;

namespace TORBEDOR.Launcher.Logic.Configuration
{
    /// <summary>
    ///     Represents the general settings of the launcher, kept in the Settings section of the launcher
    ///     configuration file. Every setter saves at once.
    /// </summary>
    public class SettingsConfiguration : ConfigurationBase
    {
        /// <summary>
        ///     the settings Section in the Launcher-config file
        /// </summary>
        private readonly SettingsSection _settingsSection;

        /// <summary>
        ///     initialize the <see cref="SettingsConfiguration" />
        /// </summary>
        public SettingsConfiguration()
            : base(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Definitions.Directories.DefaultPaths.Configuration),
                Definitions.Files.Names.LauncherConfiguration)
        {
            _settingsSection = GetSection<SettingsSection>(Definitions.Configuration.Sections.Settings, true, true);
        }

        /// <summary>
        ///     Gets or sets a value indicating whether extended logging is written.
        /// </summary>
        public bool LoggingEnabled
        {
            get => _settingsSection.LoggingEnabled;
            set
            {
                _settingsSection.LoggingEnabled = value;
                Save(nameof(LoggingEnabled));
            }
        }

        /// <summary>
        ///     Gets or sets the root folder the products are installed into; empty for the default.
        /// </summary>
        public string InstallationPath
        {
            get => _settingsSection.InstallationPath;
            set
            {
                _settingsSection.InstallationPath = value;
                Save(nameof(InstallationPath));
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether beta releases are offered.
        /// </summary>
        public bool BetaUpdateEnabled
        {
            get => _settingsSection.BetaUpdateEnabled;
            set
            {
                _settingsSection.BetaUpdateEnabled = value;
                Save(nameof(BetaUpdateEnabled));
            }
        }

        /// <summary>
        ///     Gets or sets the latest launcher version known.
        /// </summary>
        public string LatestVersion
        {
            get => _settingsSection.LatestVersion;
            set
            {
                _settingsSection.LatestVersion = value;
                Save(nameof(LatestVersion));
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether tray notifications are shown.
        /// </summary>
        public bool ShowNotifications
        {
            get => _settingsSection.ShowNotifications;
            set
            {
                _settingsSection.ShowNotifications = value;
                Save(nameof(ShowNotifications));
            }
        }

        protected override XElement GetSectionConfigurationElement()
        {
            return new XElement(Definitions.Configuration.AttributeNames.Section,
                new XAttribute(Definitions.Configuration.AttributeNames.Name, Definitions.Configuration.Sections.Settings),
                new XAttribute(Definitions.Configuration.AttributeNames.Type,
                    typeof(SettingsSection).Namespace + ".SettingsSection, " +
                    Assembly.GetAssembly(typeof(SettingsConfiguration)).GetName().Name));
        }

        protected override XElement GetSectionDefaultElement()
        {
            return new XElement(Definitions.Configuration.Sections.Settings,
                new XAttribute(nameof(LoggingEnabled), false),
                new XAttribute(nameof(InstallationPath), string.Empty),
                new XAttribute(nameof(BetaUpdateEnabled), false),
                new XAttribute(nameof(LatestVersion), string.Empty),
                new XAttribute(nameof(ShowNotifications), true));
        }
    }
}
