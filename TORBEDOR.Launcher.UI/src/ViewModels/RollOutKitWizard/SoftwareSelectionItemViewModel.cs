/*
 * Represents one product row in the software selection step. It lists the product's releases
 * newest first behind a "latest" placeholder. When the selected version changes, it reloads the
 * product's plugins or empties them, depending on whether the module allows plugins for that
 * version. PluginSectionVisibility follows whether any plugins are listed, and GetSelectedVersion
 * turns the selection, placeholder included, into a concrete version.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class SoftwareSelectionItemViewModel : ProductItemViewModel
    {
        private bool _isChecked;

        private ObservableCollection<string> _releaseVersions;

        private string _selectedReleaseVersion;

        private ObservableCollection<SelectablePluginViewModel> _selectablePluginViewModels;

        private bool _pluginSectionVisibility;


        public SoftwareSelectionItemViewModel(ILauncherServiceLocator launcherServiceLocator, InstallationStatus installationStatus, ILauncherModule launcherModule) : base(launcherServiceLocator, installationStatus, launcherModule)
        {
            LauncherModule = launcherModule;
            InstallationStatus = installationStatus;
            ReleaseVersions = GetProductVersions(installationStatus);
            // The first entry is always the latest placeholder, so a new row starts on the newest
            // release; since the field is still null, this change runs the setter's plugin
            // loading.
            SelectedReleaseVersion = ReleaseVersions.FirstOrDefault();
            PluginSectionVisibility = SelectablePluginViewModels != null && SelectablePluginViewModels.Count > 0;
        }

        public ILauncherModule ProductModule => LauncherModule;

        public bool IsChecked
        {
            get => _isChecked;
            set => Set(ref _isChecked, value);
        }

        public ObservableCollection<string> ReleaseVersions
        {
            get => _releaseVersions;
            set => Set(ref _releaseVersions, value);
        }

        public string SelectedReleaseVersion
        {
            get => _selectedReleaseVersion;
            set
            {
                // The comparison happens before Set, so the plugin list is rebuilt only when the
                // version actually changes.
                var valueChange = value != _selectedReleaseVersion;
                Set(ref _selectedReleaseVersion, value);
                if (valueChange)
                {
                    var version = GetSelectedVersion();
                    if (LauncherModule.CanShowPlugins(version))
                    {
                        // A new collection replaces the old one, so plugin choices made for the
                        // previous version are dropped.
                        SelectablePluginViewModels = GetPlugins();
                    }
                    else
                    {
                        // Empties the existing list in place; if none was loaded yet, it stays
                        // null.
                        SelectablePluginViewModels?.Clear();
                    }

                    PluginSectionVisibility = SelectablePluginViewModels != null && SelectablePluginViewModels.Count > 0;
                }
            }
        }

        public ObservableCollection<SelectablePluginViewModel> SelectablePluginViewModels
        {
            get => _selectablePluginViewModels;
            set => Set(ref _selectablePluginViewModels, value);
        }

        public bool PluginSectionVisibility
        {
            get => _pluginSectionVisibility;
            set => Set(ref _pluginSectionVisibility, value);
        }
        /// <summary>
        /// "Latest Version" resolves to the entry right after the placeholder, which is the newest
        /// release because of the descending order. With no releases it resolves to no version.
        /// </summary>
        public System.Version GetSelectedVersion()
        {
            if (_selectedReleaseVersion == null || _selectedReleaseVersion.Equals(Labels.LatestVersion))
            {
                if (ReleaseVersions.Count > 1)
                {
                    var indexOfLatestVersion = ReleaseVersions.IndexOf(Labels.LatestVersion);
                    return System.Version.Parse(ReleaseVersions[indexOfLatestVersion + 1]);
                }

                return null;
            }

            // Any entry other than the placeholder is one of the release version strings, so it
            // parses back into a Version.
            return System.Version.Parse(_selectedReleaseVersion);
        }
        /// <summary>
        /// The list starts with the LatestVersion label and continues with the releases in
        /// descending version order; releases 1.2 and 2.0 give LatestVersion, "2.0", "1.2".
        /// </summary>
        private ObservableCollection<string> GetProductVersions(InstallationStatus installationStatus)
        {
            var releaseVersions = new ObservableCollection<string>()
            {
                Labels.LatestVersion
            };

            var releases = installationStatus.Product.Releases.OrderByDescending(x => x.Version);

            foreach (var release in releases)
            {
                releaseVersions.Add(release.Version.ToString());
            }

            return releaseVersions;
        }

        private ObservableCollection<SelectablePluginViewModel> GetPlugins()
        {
            var plugins = new ObservableCollection<SelectablePluginViewModel>();

            // Finds this product in the service's product-to-module mapping by Id and takes its
            // plugins ordered by Sorting.
            foreach (var plugin in LauncherService.ProductModuleMapping.FirstOrDefault(x => x.Key.Id.Equals(InstallationStatus.Product.Id)).Key.Plugins.OrderBy(x=>x.Sorting).ToList())
            {
                // A plugin whose Id has already been added is skipped, so only the first one in
                // sorting order is kept.
                if (!plugins.Any(x => x.Plugin.Id.Equals(plugin.Id)))
                {
                    plugins.Add(new SelectablePluginViewModel(LauncherServiceLocator, plugin));
                }
            }

            return plugins;
        }


    }
}
