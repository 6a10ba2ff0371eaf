/*
 * Shows one product's details page: the installed and latest versions, the visibility of each
 * context-menu item, and a list of plugins and components. The constructor subscribes to the event
 * aggregator, fills the version section, and creates a ProductInteractionViewModel that carries
 * out open, install, update and uninstall. It then builds the plugin list. The install, update and
 * uninstall commands hand off to that interaction model and then rebuild the list. ProductEvent
 * and GlobalStatusEvent messages arriving through HandleAsync replace the stored installation
 * status, reload plugins, set availability and reset the menu items.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Threading;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Plugin;
using TORBEDOR.Launcher.UI.ViewModels.ProductVersions;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Events;
using Event = TORBEDOR.Wpf.Common.UI.Events.Event;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.ProductDetails
{
    public class ProductDetailsViewModel : LauncherViewModelBase,
        Caliburn.Micro.IHandle<Event>
    {
        private ProductInteractionViewModel _productInteractionViewModel;
        private string _productTitle;
        private string _noPluginsFoundText;
        private System.Drawing.Bitmap _productLogo;
        private string _installedVersion;
        private string _latestVersion;
        private bool _contextProductInstalledVisibility;
        private bool _contextInstallVisibility;
        private bool _contextUpdateVisibility;
        private bool _contextProductOtherVersionsVisibility;
        private bool _errorButtonVisibility;
        private bool _latestVersionVisibility;
        private bool _installedVersionVisibility;
        private bool _productIsAvailable;
        private bool _errorOccurred;
        private bool _pluginsFound;

        public ProductDetailsViewModel(ILauncherServiceLocator launcherServiceLocator,
            InstallationStatus installationStatus, ILauncherModule launcherModule) : base(launcherServiceLocator)
        {
            // Registers this instance so that ProductEvent and GlobalStatusEvent messages reach
            // HandleAsync.
            EventAggregator.Subscribe(this);
            InstallationStatus = installationStatus;
            LauncherModule = launcherModule;
            // installationStatus must carry a product with a release list. For the Licensed,
            // LatestVersionInstalled and Newer statuses it must also carry an installed version,
            // because SetVersionSection dereferences them.
            SetVersionSection(installationStatus);
            ProductTitle = installationStatus.Product.Name.RemoveCompanyInitials().ToUpper();
            ProductLogo = launcherModule.ProductImage;
            ProductIsAvailable = true;
            // The ExceptionRaised callback lets the interaction model switch the error button and
            // error flag on this page.
            ProductInteractionViewModel = new ProductInteractionViewModel(LauncherServiceLocator,
                InstallationStatus, launcherModule)
            {
                ExceptionRaised = ExceptionRaised
            };

            ProductInteractionViewModel.CheckInstallationStatus();

            OpenCommand = new RelayCommand(OpenProduct);
            InstallCommand = new RelayCommand(InstallProduct);
            UpdateCommand = new RelayCommand(UpdateProduct);
            UninstallCommand = new RelayCommand(UninstallProduct);
            OpenInstallationPathCommand = new RelayCommand(OpenInstallationPath);
            OpenOtherVersionsCommand = new RelayCommand(OpenOtherVersions);
            HelpDeskCommand = new RelayCommand(OpenHelpDeskLink);

            // The collection must exist before RefreshPluginList, which clears and refills it.
            // That call returns without doing anything when the status is NotInstalled or Unknown.
            PluginItemViewModels = new ObservableCollection<PluginItemViewModel>();

            RefreshPluginList();
        }

        public override string ViewName => ViewTitles.ProductDetailsView;
        public override bool NavigationEnabled => true;
        public ICommand OpenCommand { get; set; }
        public ICommand InstallCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand UninstallCommand { get; set; }
        public ICommand OpenInstallationPathCommand { get; set; }
        public ICommand OpenOtherVersionsCommand { get; set; }
        public ICommand HelpDeskCommand { get; set; }

        public string ProductTitle
        {
            get => _productTitle;
            set => Set(ref _productTitle, value);
        }

        public string NoPluginsFoundText
        {
            get => _noPluginsFoundText;
            set => Set(ref _noPluginsFoundText, value);
        }

        public System.Drawing.Bitmap ProductLogo
        {
            get => _productLogo;
            set => Set(ref _productLogo, value);
        }

        public ProductInteractionViewModel ProductInteractionViewModel
        {
            get => _productInteractionViewModel;
            set => Set(ref _productInteractionViewModel, value);
        }

        public bool ContextProductInstalledVisibility
        {
            get => _contextProductInstalledVisibility;
            set => Set(ref _contextProductInstalledVisibility, value);
        }

        public bool ContextInstallVisibility
        {
            get => _contextInstallVisibility;
            set => Set(ref _contextInstallVisibility, value);
        }

        public bool ContextUpdateVisibility
        {
            get => _contextUpdateVisibility;
            set => Set(ref _contextUpdateVisibility, value);
        }

        public bool ContextProductOtherVersionsVisibility
        {
            get => _contextProductOtherVersionsVisibility;
            set => Set(ref _contextProductOtherVersionsVisibility, value);
        }

        public bool PluginsFound
        {
            get => _pluginsFound;
            set => Set(ref _pluginsFound, value);
        }

        public bool ErrorButtonVisibility
        {
            get => _errorButtonVisibility;
            set => Set(ref _errorButtonVisibility, value);
        }

        public bool ErrorOccurred
        {
            get => _errorOccurred;
            set => Set(ref _errorOccurred, value);
        }

        public string InstalledVersion
        {
            get => _installedVersion;
            set => Set(ref _installedVersion, value);
        }

        public string LatestVersion
        {
            get => _latestVersion;
            set => Set(ref _latestVersion, value);
        }

        public bool LatestVersionVisibility
        {
            get => _latestVersionVisibility;
            set => Set(ref _latestVersionVisibility, value);
        }

        public bool InstalledVersionVisibility
        {
            get => _installedVersionVisibility;
            set => Set(ref _installedVersionVisibility, value);
        }

        public bool ProductIsAvailable
        {
            get => _productIsAvailable;
            set => Set(ref _productIsAvailable, value);
        }

        public ObservableCollection<PluginItemViewModel> PluginItemViewModels { get; set; }
        public InstallationStatus InstallationStatus { get; set; }
        public ILauncherModule LauncherModule { get; set; }

        public void OpenHelpDeskLink(object parameter)
        {
            // If there are no releases, or the release has no HelpUri, helpUri stays null and
            // nothing opens.
            var helpUri = this.InstallationStatus.Product.Releases.FirstOrDefault()?.HelpUri?.AbsoluteUri;

            if (!string.IsNullOrWhiteSpace(helpUri))
            {
                Process.Start(new ProcessStartInfo(helpUri));
            }
        }

        private void OpenProduct(object parameter)
        {
            ProductInteractionViewModel.ProductOpen(parameter);
        }

        private void OpenInstallationPath(object parameter)
        {
            // A new InstallStatusService is created on each call, and the install location is
            // looked up by the module's upgrade code.
            Util.Interfaces.IInstallStatusService installationStatusService = new Util.Services.InstallStatusService();
            var installationPath =
                installationStatusService.GetInstalledProductVersion(LauncherModule.UpgradeCode).InstallLocation;

            // Directory.Exists returns false for a null or missing path, so in that case the user
            // gets a snackbar instead of a folder window.
            if (Directory.Exists(installationPath))
            {
                Process.Start(installationPath);
            }
            else
            {
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.InstallationFolderNotFound));
            }
        }

        private void UpdateProduct(object parameter)
        {
            ProductInteractionViewModel.ProductUpdate(parameter);
            // The list is rebuilt as soon as the call returns. A later ProductEvent for this
            // product reloads it again.
            RefreshPluginList();
        }

        private void InstallProduct(object parameter)
        {
            ProductInteractionViewModel.ProductInstall(parameter);
            RefreshPluginList();
        }

        private void UninstallProduct(object parameter)
        {
            ProductInteractionViewModel.ProductUninstall(true);
            RefreshPluginList();
        }

        private void OpenOtherVersions(object obj)
        {
            // Interaction data is refreshed first, because the versions dialog receives the same
            // ProductInteractionViewModel instance and works from its state.
            _productInteractionViewModel.RefreshData();
            var productVersionsViewModel = new ProductVersionsViewModel(LauncherServiceLocator,
                InstallationStatus,
                LauncherModule, ProductInteractionViewModel);
            productVersionsViewModel.RefreshData();
            var launcherDialog = new LauncherDialogs();
            launcherDialog.ShowProductVersionsDialog(productVersionsViewModel);
        }

        public async Task OpenMoreInfoDialog()
        {
            // The result is cast to bool, so the dialog must return a boolean. A false result
            // clears the error button and flag, while true leaves them set.
            var result = await DialogHandler.ShowDialogWithResult(Definitions.Dialogs.Messages.CouldNotReachAmServer,
                Definitions.Dialogs.Buttons.Ok.ToUpper(), Definitions.Dialogs.Buttons.Dismiss.ToUpper(), Definitions.Dialogs.Titles.DownloadFailed);

            if (!(bool)result)
            {
                ErrorButtonVisibility = false;
                ErrorOccurred = false;
            }
        }

        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            // Only ProductEvent and GlobalStatusEvent are acted on, and any other Event is
            // ignored. The work runs synchronously and a completed task is returned.
            switch (message)
            {
                case ProductEvent productEvent:
                    HandleProductEvent(productEvent);
                    break;
                case GlobalStatusEvent globalStatusEvent:
                    HandleGlobalStatusEvent(globalStatusEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        public override void Dispose()
        {
            ProductLogo?.Dispose();
            _productLogo?.Dispose();

            base.Dispose();
        }

        #region Methods

        private void HandleProductEvent(ProductEvent productEvent)
        {
            // Events for another product are dropped, as are events where either side lacks a
            // name. string.Equals compares the names ordinally and case-sensitively.
            var productName = productEvent?.InstallationStatus?.Product?.Name;
            var name = InstallationStatus?.Product?.Name;

            if (productName == null || name == null || !productName.Equals(name))
            {
                return;
            }

            // The event's status replaces the stored one, so later commands and refreshes use it.
            InstallationStatus = productEvent.InstallationStatus;

            // Plugins reload only when the product is available and installed. In every other
            // case, including while a busy status marks it unavailable, the placeholder shows the
            // ProductNotInstalled message and PluginsFound becomes false.
            if (ProductIsAvailable &&
                InstallationStatus.Status != InstallationStatusEnum.NotInstalled &&
                InstallationStatus.Status != InstallationStatusEnum.Unknown)
            {
                RefreshPluginList();
            }
            else
            {
                NoPluginsFoundText = string.Format(Definitions.Dialogs.Messages.ProductNotInstalled, InstallationStatus?.Product?.Name);
                PluginsFound = false;
            }

            // While the operation is processing the menu keeps its Progress visibility; the
            // event's own StatusEnum applies once it has finished.
            if (productEvent.IsProcessing)
            {
                SetContextMenuItemVisibility(Utils.Enums.OperationStatusEnum.Progress);
            }

            SetVersionSection(InstallationStatus);
            if (!productEvent.IsProcessing)
            {
                SetContextMenuItemVisibility(productEvent.StatusEnum);
            }
        }

        private void HandleGlobalStatusEvent(GlobalStatusEvent globalStatusEvent)
        {
            // A Product-owned status affects this view only when its owner list contains this
            // product's name. Any other owner type applies to every product view. For example,
            // Busy owned by products A and B makes B's view unavailable and leaves C's untouched.
            // Any status other than Busy makes the view available again.
            var busy = globalStatusEvent.Status == GlobalStatusEvent.GlobalStatusEventEnum.Busy;

            if (globalStatusEvent.StatusOwnerType == GlobalStatusEvent.OwnerType.Product)
            {
                if (globalStatusEvent.StatusOwners.Any(x => x.Equals(InstallationStatus.Product.Name)))
                {
                    ProductIsAvailable = !busy;
                }
            }
            else
            {
                ProductIsAvailable = !busy;
            }
        }

        private void ExceptionRaised(string failedMessage, bool showError)
        {
            // showError drives both the error button and the ErrorOccurred flag, and false clears
            // both.
            ErrorButtonVisibility = showError;
            ErrorOccurred = showError;
        }

        private void SetContextMenuItemVisibility(Utils.Enums.OperationStatusEnum statusEnum)
        {
            // The open and uninstall items show only while the product is installed (Open or Update).
            ContextProductInstalledVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Open ||
                                                statusEnum == Utils.Enums.OperationStatusEnum.Update;

            // The install item also shows for Wait, an installation whose version is unknown.
            ContextInstallVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Install ||
                                       statusEnum == Utils.Enums.OperationStatusEnum.Wait;

            // Other versions are hidden only during Progress.
            ContextProductOtherVersionsVisibility = statusEnum != Utils.Enums.OperationStatusEnum.Progress;

            // For example, Open shows the installed items and other versions but neither install
            // nor update. Progress hides all four.
            ContextUpdateVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Update;
        }

        private void SetVersionSection(InstallationStatus installationStatus)
        {
            // The latest-version label is hidden only for the Newer status.
            LatestVersionVisibility = installationStatus.Status != InstallationStatusEnum.Newer;

            // Takes the highest release version by the version type's own ordering. An empty
            // release list gives null.
            LatestVersion = installationStatus.Product.Releases
                                .Select(release => release.Version)
                                .OrderByDescending(x => x)
                                .FirstOrDefault()?
                                .ToString();

            InstalledVersionVisibility = installationStatus.Status == InstallationStatusEnum.Licensed ||
                                         installationStatus.Status == InstallationStatusEnum.LatestVersionInstalled ||
                                         installationStatus.Status == InstallationStatusEnum.Newer;

            // For any other status InstalledVersion is not reassigned, so it keeps its previous
            // text.
            if (InstalledVersionVisibility)
            {
                InstalledVersion = installationStatus.InstalledVersion.Version.ToString();
            }
        }

        public void RefreshPluginList()
        {
            // Returning here leaves the existing list, PluginsFound and the placeholder text
            // untouched.
            if (InstallationStatus.Status == InstallationStatusEnum.NotInstalled ||
                InstallationStatus.Status == InstallationStatusEnum.Unknown)
            {
                return;
            }

            if (PluginItemViewModels == null)
                PluginItemViewModels = new ObservableCollection<PluginItemViewModel>();

            // The list is cleared before the capability check. If CanShowPlugins returns false,
            // the list stays empty and PluginsFound and the placeholder keep their old values.
            PluginItemViewModels.Clear();

            if (this.LauncherModule.CanShowPlugins(InstallationStatus.InstalledVersion.Version))
            {
                try
                {
                    // Plugins are added before components, and both skip ids already in the list.
                    // A component whose id matches a plugin is therefore left out.
                    InitializePlugins();
                    InitializeComponents();

                    PluginsFound = PluginItemViewModels?.Count > 0;

                    if (!PluginsFound)
                    {
                        NoPluginsFoundText = string.Format(Definitions.Dialogs.Messages.CouldNotFindAnyPlugins, ProductTitle);
                    }
                    // A successful load removes the update-server-unavailable status and tells the
                    // status bar to redraw. Only a RepoServiceException is caught; it adds that
                    // status and shows the repository-unavailable text, and any other exception
                    // propagates.
                    LauncherStatusService.Instance.RemoveStatus(Definitions.LauncherStatusDefinitions.UpdateServerNotAvailable);
                    EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
                }
                catch (Logic.Exceptions.RepoServiceException)
                {
                    LauncherStatusService.Instance.AddStatus(Definitions.LauncherStatusDefinitions.UpdateServerNotAvailable);
                    EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
                    NoPluginsFoundText = Definitions.Dialogs.Messages.RepoIsUnavailable;
                    PluginsFound = false;
                }
            }
        }

        private void InitializePlugins()
        {
            // Finds the mapping entry whose product id equals this product's id and takes its
            // plugins sorted by Sorting.
            var productModuleTuple =
                LauncherService.ProductModuleMapping.FirstOrDefault(x => x.Key.Id.Equals(InstallationStatus.Product.Id));
            var plugins =
                productModuleTuple.Key.Plugins.OrderBy(x => x.Sorting).ToList();

            // The beta setting is read once per refresh and applies to every plugin in the loop.
            var betaUpdatesDisabled = !new TORBEDOR.Launcher.Logic.Configuration.SettingsConfiguration().BetaUpdateEnabled;
            foreach (var plugin in plugins)
            {
                if (betaUpdatesDisabled)
                {
                    // Testing releases are collected first and removed afterwards, because
                    // removing items from a standard collection while enumerating it invalidates
                    // the enumerator.
                    var releaseListToBeChanged = new System.Collections.Generic.List<License.Api.Data.Release>();
                    foreach (var release in plugin.Releases)
                    {
                        if (release.Channel == License.Api.Enums.ReleaseStateEnum.Testing)
                        {
                            releaseListToBeChanged.Add(release);
                        }
                    }
                    foreach (var release in releaseListToBeChanged)
                    {
                        plugin.Releases.Remove(release);
                    }

                    // This changes the shared plugin object in place. If every release was
                    // Testing, the plugin has no version.
                    plugin.PluginVersion = plugin.Releases.FirstOrDefault()?.Version;
                }

                // A plugin id that occurs twice is added once, and the first in Sorting order
                // wins.
                if (!PluginItemViewModels.Any(x => x.Plugin.Id.Equals(plugin.Id)))
                {
                    // RefreshPluginList is passed as a callback, so each item can trigger a
                    // rebuild of this whole list.
                    PluginItemViewModels.Add(new PluginItemViewModel(LauncherServiceLocator,
                        plugin,
                        LauncherModule, InstallationStatus.Product,
                        RefreshPluginList));
                }
            }
        }

        private void InitializeComponents()
        {
            // Components are wrapped in the same item view model as plugins and go through the
            // same id check.
            foreach (var component in LauncherService.GetProductComponents(LauncherModule))
            {
                if (!PluginItemViewModels.Any(x => x.Plugin.Id.Equals(component.Id)))
                {
                    PluginItemViewModels.Add(new PluginItemViewModel(LauncherServiceLocator,
                        component,
                        LauncherModule, InstallationStatus.Product,
                        RefreshPluginList));
                }
            }
        }

        #endregion
    }
}
