/*
 * Supplies module installation parameters: installation directories, the license key of the
 * product being installed, the default environment's database connection details and the
 * Activities version of a release. Directory and environment values are read on each call from a
 * new SettingsConfiguration or from EnvironmentConfiguration, while the installation status and
 * license service are fixed at construction. The Activities version comes from finding the release
 * with the requested version, then the first Activities .msi among its downloads, and parsing a
 * version from that file name. Each failing step logs and throws ModuleConfigurationException.
 */
using System;
using System.IO;
using System.Linq;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Provider
{
    using Contract.Interfaces;

    public class ModuleParameterProviderUi : IModuleParameterProvider
    {
        private readonly ILicenseService _licenseService;
        private readonly InstallationStatus _installationStatus;
        private IRegistryService _registryActions;
        private IInstallStatusService _installStatusService;
        private EnvironmentConfiguration _environmentConfiguration;
        /// <summary>
        /// Created lazily on first get. A caller may assign another instance beforehand, and
        /// assigning null makes the next get create a new default.
        /// </summary>
        public EnvironmentConfiguration EnvironmentConfiguration
        {
            get => _environmentConfiguration ?? (_environmentConfiguration = new EnvironmentConfiguration());
            set => _environmentConfiguration = value;
        }

        /// <summary>
        /// Same lazy pattern: a default RegistryService is built only if nothing was assigned
        /// before the first get.
        /// </summary>
        public IRegistryService RegistryActions
        {
            get => _registryActions ?? (_registryActions = new RegistryService());
            set => _registryActions = value;
        }

        /// <summary>
        /// Same lazy pattern, with InstallStatusService as the default.
        /// </summary>
        public IInstallStatusService InstallStatusService
        {
            get => _installStatusService ?? (_installStatusService = new InstallStatusService());
            set => _installStatusService = value;
        }

        public ModuleParameterProviderUi(InstallationStatus installationStatus, ILicenseService licenseService)
        {
            _installationStatus = installationStatus;
            _licenseService = licenseService;
        }

        /// <inheritdoc />
        public string GetProductInstallationDirectory(object upgradeCode)
        {
            // upgradeCode must be a boxed Guid or the unboxing cast throws InvalidCastException. A
            // null version result gives a null directory.
            var productVersion = InstallStatusService.GetInstalledProductVersion((Guid)upgradeCode);
            return productVersion?.InstallLocation;
        }

        public string GetMainInstallationDirectory()
        {
            var settingsConfiguration = new SettingsConfiguration();
            // A null or empty InstallationPath falls back to the Ensemble default, C:\Meldanix
            // RPA.
            return !string.IsNullOrEmpty(settingsConfiguration.InstallationPath)
                ? settingsConfiguration.InstallationPath
                : Definitions.Directories.DefaultPaths.Ensemble;
        }

        /// <summary>
        /// Uses the Id of the product held by the installation status given to the constructor.
        /// </summary>
        public string GetLicenseKey() => _licenseService.GetLicenseKeyById(_installationStatus.Product.Id);

        public DatabaseServer GetEnvironmentServer() =>
            EnvironmentConfiguration.ConvertEnvironmentDataToDatabaseServer(EnvironmentConfiguration.GetDefaultEnvironment());

        /// <summary>
        /// Each of these getters calls GetDefaultEnvironment again rather than reusing one result.
        /// </summary>
        public string GetEnvironmentDatabaseName() => EnvironmentConfiguration.GetDefaultEnvironment().Database;

        public string GetEnvironmentServerName() => EnvironmentConfiguration.GetDefaultEnvironment().Server;

        public int GetEnvironmentPort() => EnvironmentConfiguration.GetDefaultEnvironment().Port;

        public bool GetEnvironmentWindowsAuthentication() => EnvironmentConfiguration.GetDefaultEnvironment().WindowsAuthentication;

        public string GetEnvironmentUser() => EnvironmentConfiguration.GetDefaultEnvironment().EnvironmentUser;

        public string GetEnvironmentPassword() => EnvironmentConfiguration.GetDefaultEnvironment().Password;

        public Version GetActivitiesVersion(Version releaseVersion)
        {
            var release = GetRelease(releaseVersion);
            // TryParse leaves activitiesVersion null when the text is not a valid version, which
            // leads to the exception below. For example, "1.2.3" parses but "abc" does not.
            Version.TryParse(GetReleaseVersionString(release), out var activitiesVersion);
            if (activitiesVersion != null)
            {
                return activitiesVersion;
            }
            LogHelper.LogError("Get activity release version failed. Activity version couldn't be provided.");
            throw new ModuleConfigurationException("Get activity release version failed. Activity version couldn't be provided.");
        }

        public string GetActivitiesDirectory()
        {
            var settingsConfiguration = new SettingsConfiguration();
            // Uses the same fallback as GetMainInstallationDirectory, e.g. an empty setting gives
            // "C:\Meldanix RPA\Activities".
            return Path.Combine(
                string.IsNullOrEmpty(settingsConfiguration.InstallationPath)
                    ? Definitions.Directories.DefaultPaths.Ensemble
                    : settingsConfiguration.InstallationPath,
                Definitions.Directories.Names.Activities);
        }

        private License.Api.Data.Release GetRelease(Version version)
        {
            // Matches by Version equality, so 1.2 and 1.2.0 count as different versions. No match
            // logs and throws instead of returning null.
            var release = _installationStatus.Product.Releases
                .FirstOrDefault(x => x.Version == version);
            if (release != null)
            {
                return release;
            }
            LogHelper.LogError("Get activity release version failed. No activity release found.");
            throw new ModuleConfigurationException("Get activity release version failed. No activity release found.");
        }

        private string GetReleaseVersionString(License.Api.Data.Release release)
        {
            // Takes the first download whose name contains both "Activities" and ".msi", using a
            // case-sensitive check, in the order the release lists them.
            var activitiesFile = release.DownloadUris.FirstOrDefault(x => x.Name.Contains("Activities") && x.Name.Contains(".msi"))?.Name;
            if (activitiesFile!=null)
            {
                return activitiesFile.GetVersionFromFile();
            }
            LogHelper.LogError("Get activity release version failed. Activity version couldn't be provided.");
            throw new ModuleConfigurationException("Get activity release version failed. Activity version couldn't be provided.");
        }
    }
}
