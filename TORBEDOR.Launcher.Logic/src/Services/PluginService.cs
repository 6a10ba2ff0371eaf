/*
 * Installs, removes and inspects one plugin for a product served by a launcher module, handling
 * two kinds of plugin differently. A component is a separately installed product: its path comes
 * from the current user's installed products, and it is removed by uninstalling its installer
 * package. A registered plugin is a folder under the Plugins directory of the product whose name
 * matches the module's folder name. Its metadata is read from that folder, and its enabled state
 * lives in a plugin config in a writable path named by the product's exe config. The constructor
 * resolves the paths and metadata, and MetaData reloads them whenever the metadata is missing.
 */
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Helper;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.PluginAssembly;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Logging;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.License.Api.Interfaces;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class PluginService : IPluginService
    {
        private readonly ILauncherModule _launcherModule;
        private readonly CancellationToken _cancellationToken;
        private readonly Plugin _plugin;
        private string _installationPath;
        private string _pluginsInstallationPath;
        private PluginMetadata _metaData;
        private PluginConfigManager _pluginConfigManager;
        /// <summary>
        /// Install folder of the matched product. It is set only by GetPluginsInstallationPath, and
        /// GetWritablePath needs it.
        /// </summary>
        private string _rootLocation;

        public PluginService(Plugin plugin, ILauncherModule launcherModule, CancellationToken cancellationToken)
        {
            _plugin = plugin;
            _launcherModule = launcherModule;
            _cancellationToken = cancellationToken;
            InitializeInstallationPathAndMetaData();
        }

        /// <summary>
        /// Falls back to the path the Plugin object carries when initialization found none, as for
        /// a component whose product is not among the current user's installs.
        /// </summary>
        public string InstallationPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_installationPath))
                {
                    _installationPath = _plugin.InstallLocation;
                }

                return _installationPath;
            }
        }

        /// <summary>
        /// Each read while metadata is null re-runs initialization, which re-queries installed
        /// products and rescans the plugin folders. For a component, initialization never sets
        /// metadata, so every read repeats the query.
        /// </summary>
        public PluginMetadata MetaData
        {
            get
            {
                if (_metaData == null)
                {
                    InitializeInstallationPathAndMetaData();
                }

                return _metaData;
            }
        }

        public void InitializeInstallationPathAndMetaData()
        {
            IInstallStatusService installStatusService = new InstallStatusService();
            var productVersions = installStatusService.GetCurrentUserInstalledProducts();

            if (_plugin.IsComponent)
            {
                InitializeComponent(productVersions);
            }
            else
            {
                InitializeRegisteredPlugin(productVersions);
            }
        }


        public async Task<bool> InstallPlugin(FileInfo file)
        {
            LogExtension.ExtendedLogging("Start install plugin");

            // A failed extraction faults the returned task; a finished one gives whether the
            // plugin's metadata is found.
            await (new FileCompressionUtil()).ExtractArchive(file.FullName, _pluginsInstallationPath);

            return PluginIsInstalled();
        }


        public async Task<bool> UninstallPlugin(ProgressStatus progressStatus = null)
        {
            LogExtension.ExtendedLogging("Start uninstall plugin");

            bool retVal;
            if (_plugin.IsComponent)
            {
                retVal = await UninstallComponent(progressStatus);
            }
            else
            {
                retVal = await UninstallRegisteredPlugin();
            }
            return retVal;
        }


        public bool PluginIsInstalled()
        {
            return MetaData != null;
        }

        /// <summary>
        /// Reads the field rather than MetaData, so metadata must already be loaded. Returns true
        /// when the installed version is at least the one the license service offers.
        /// </summary>
        public bool LatestVersion(TORBEDOR.License.Api.Data.Plugin pluginPluginVersion)
        {
            return _metaData.Version >= pluginPluginVersion.PluginVersion;
        }

        /// <summary>
        /// Components have no plugin config. A failure anywhere, including missing metadata, is
        /// only logged.
        /// </summary>
        public void UpdatePluginConfig(bool enable, IProductObject parent)
        {
            if (_plugin.IsComponent)
            {
                return;
            }

            try
            {
                var writablePath = GetWritablePath(parent);

                if (writablePath == null)
                    return;

                if (!Directory.Exists(writablePath))
                {
                    Directory.CreateDirectory(writablePath);
                }

                _pluginConfigManager = new PluginConfigManager(_pluginsInstallationPath, writablePath);
                _pluginConfigManager.SetPluginEnabled(MetaData.Name, enable);
            }
            catch (Exception)
            {
                LogHelper.LogError($"Cant read exe config of {parent.Name.RemoveCompanyInitials().RemoveVersion()}");
            }
        }


        public bool PluginIsEnabled(IProductObject parent)
        {
            if (_plugin.IsComponent)
            {
                return false;
            }

            var writablePath = GetWritablePath(parent);

            if (writablePath == null)
                return false;

            // Checking the state also creates the writable folder when it is missing.
            if (!Directory.Exists(writablePath))
            {
                Directory.CreateDirectory(writablePath);
            }

            _pluginConfigManager = new PluginConfigManager(_pluginsInstallationPath, writablePath);
            // Without any configured plugin, or without loaded metadata, the plugin counts as
            // disabled.
            if (_pluginConfigManager.InstalledPlugins.Count > 0 && MetaData != null)
            {
                // Matching is by metadata Name; an entry with invalid metadata has none, and a plugin with
                // no config entry counts as disabled.
                return _pluginConfigManager.InstalledPlugins.FirstOrDefault(x => x.Value.Metadata?.Name == MetaData.Name).Value?.Config?.IsEnabled ?? false;
            }

            return false;
        }

        /// <summary>
        /// Method returns path where the app.config is saved
        /// </summary>
        /// <returns></returns>
        private string GetWritablePath(IProductObject parent)
        {
            try
            {
                
                   // The config file is named from the product name with spaces turned to dots:
                   // "My Product" gives My.Product.exe.config in the product's install folder.
                   var productName = $"{parent.Name.Replace(" ", ".")}.exe.config";
                   var domainMapEx = new ExeConfigurationFileMap()
                   {
                       ExeConfigFilename = Path.Combine(_rootLocation, productName)
                   };

                   var config = ConfigurationManager.OpenMappedExeConfiguration(domainMapEx, ConfigurationUserLevel.None);
                   // If that file is absent, the name mapped by NameConverterHelper is tried
                   // instead.
                   if (!System.IO.File.Exists(domainMapEx.ExeConfigFilename))
                   {
                       var newProductName = NameConverterHelper.GetExecutableNameMap(productName);
                       var domainMapEx2 = new ExeConfigurationFileMap()
                       {
                           ExeConfigFilename = Path.Combine(_rootLocation, newProductName)
                       };

                       config = ConfigurationManager.OpenMappedExeConfiguration(domainMapEx2, ConfigurationUserLevel.None);
                   }

                // The WritablePath setting may hold %LocalAppData%, which is expanded to the
                // user's local application data folder before the Plugins folder name is appended.
                // A missing setting, or a null _rootLocation when no product was matched, throws
                // into the catch and gives null.
                return Path.Combine(config.AppSettings.Settings["WritablePath"].Value
                        .Replace("%LocalAppData%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)), Definitions.Directories.Names.Plugins);
            }
            catch (Exception)
            {
                LogHelper.LogError($"Cant read exe config of {parent.Name.RemoveCompanyInitials().RemoveVersion()}");
            }

            return null;
        }

        /// <summary>
        /// Runs on the thread pool; the token only keeps the work from starting. The installed
        /// product is found by name and version string, the values GetComponents put into Name and
        /// Description. More than one match throws and faults the task, and no match uninstalls
        /// nothing.
        /// </summary>
        private Task<bool> UninstallComponent(ProgressStatus progressStatus)
        {
            return Task.Run(() =>
            {
                IInstallStatusService installStatusService = new InstallStatusService();
                var installedProducts = installStatusService.GetCurrentUserInstalledProducts();
                var installedComponent = installedProducts?.SingleOrDefault(x => x.Name.Equals(_plugin.Name) && x.VersionString.Equals(_plugin.Description));
                if (installedComponent != null)
                {
                    try
                    {
                        // Installer progress is forwarded as the uninstalling status. An error is
                        // reported once through the callback with progress 0 and is not rethrown.
                        MsiUtil msiUtil = new MsiUtil(installedComponent.LocalPackage, false, (p) =>
                        {
                            progressStatus?.Invoke(Definitions.Status.Uninstalling, p, false);
                        });
                        msiUtil.UninstallMsi();                       
                    }
                    catch (Exception e)
                    {
                        progressStatus?.Invoke($"Error: {e.Message}", 0, false);                       
                    }
                }

                LogExtension.ExtendedLogging("Finished plugin uninstall");
                return PluginIsInstalled();
            }, _cancellationToken);
        }

        /// <summary>
        /// Deletes the whole plugin folder, clears the metadata so the next check rescans, and
        /// polls every 500 ms until the folder is gone. The continuation runs whether the deletion
        /// finished or faulted, so a deletion error reaches the caller only through the returned
        /// value.
        /// </summary>
        private async Task<bool> UninstallRegisteredPlugin()
        {
            var task = Task.Run(() =>
            {
                const int checkDelay = 500;

                if (Directory.Exists(InstallationPath))
                {
                    Directory.Delete(InstallationPath, true);
                    _metaData = null;
                }

                while (Directory.Exists(InstallationPath))
                {
                    Thread.Sleep(checkDelay);
                }
            });

            LogExtension.ExtendedLogging("Finished plugin uninstall");

            // Like a component's uninstall, returns whether the plugin is still installed: true
            // when the folder could not be deleted.
            return await task.ContinueWith(t1 => PluginIsInstalled(), _cancellationToken);
        }

        /// <summary>
        /// Components keep no metadata; only the install path is set.
        /// </summary>
        private void InitializeComponent(IEnumerable<ProductVersion> productVersions)
        {
            _installationPath = GetComponentInstallationPath(productVersions);
        }

        private void InitializeRegisteredPlugin(IEnumerable<ProductVersion> productVersions)
        {
            // The plugins path is resolved once; later reloads through MetaData reuse it.
            if (string.IsNullOrWhiteSpace(_pluginsInstallationPath))
            {
                _pluginsInstallationPath = GetPluginsInstallationPath(productVersions);
            }


            // With no matched product the path is empty, so the folder check fails and metadata
            // stays null.
            if (!Directory.Exists(_pluginsInstallationPath))
                return;

            _metaData = GetRegisteredPluginMetaDataFile(_pluginsInstallationPath);
        }

        /// <summary>
        /// Returns the first matching folder in the order Directory.GetDirectories lists them, and
        /// records it as the install path.
        /// </summary>
        private PluginMetadata GetRegisteredPluginMetaDataFile(string pluginsInstallationPath)
        {
            var pluginDirectories = Directory.GetDirectories(pluginsInstallationPath);

            foreach (var pluginDir in pluginDirectories)
            {
                PluginMetadata plugin;

                // A folder whose metadata can't be read is skipped.
                try
                {
                    plugin = new PluginMetadata(pluginDir);
                }
                catch (Exception)
                {
                    continue;
                }

                // Only a case-insensitive match of the whole display name is this plugin's folder;
                // a display name that merely holds the plugin's name belongs to another plugin.
                if (plugin.DisplayName != null && _plugin.Name.ToLower().Equals(plugin.DisplayName.ToLower()))
                {
                    _installationPath = pluginDir;
                    return plugin;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the first installed product whose name, with company initials and version removed,
        /// equals the module's folder name for that product's version. It remembers that product's
        /// install folder for GetWritablePath. A version string that Version.Parse rejects throws,
        /// and no match gives an empty string.
        /// </summary>
        private string GetPluginsInstallationPath(IEnumerable<ProductVersion> productVersions)
        {
            foreach (var productVersion in productVersions)
            {
                var name = productVersion.Name.RemoveCompanyInitials().RemoveVersion();
                var folderName = _launcherModule.GetFolderName(Version.Parse(productVersion.VersionString));
                if (name.Equals(folderName))
                {
                    _rootLocation = productVersion.InstallLocation;
                    return Path.Combine(productVersion.InstallLocation, Definitions.Directories.Names.Plugins);
                }                    
            }

            return string.Empty;
        }

        private string GetComponentInstallationPath(IEnumerable<ProductVersion> productVersions)
        {
            // Matches the first installed product whose name without its version equals the plugin
            // name. No match gives an empty string, which InstallationPath then replaces with the
            // plugin's own location.
            var productVersion = productVersions.FirstOrDefault(x => x.Name.RemoveVersion().Equals(_plugin.Name));

            return productVersion?.InstallLocation ?? string.Empty;
        }
    }
}
