/*
 * Backs one product entry in the product list. It creates a ProductInteractionViewModel that
 * carries out open, install, update and uninstall, and wires relay commands for those actions plus
 * opening the install folder, other versions and details. It subscribes to the event aggregator. A
 * ProductEvent whose product name matches this item updates its installation status, processing
 * flag, update flag and context menu entries, and a GlobalStatusEvent turns the whole context menu
 * on or off. Errors raised through the ExceptionRaised callback replace the description with the
 * error text and show a more-info button, which OpenMoreInfoDialog can clear. Opening details
 * reuses one ProductDetailsViewModel created in the constructor and publishes page and navigation
 * events.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.ProductDetails;
using TORBEDOR.Launcher.UI.ViewModels.ProductVersions;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.ProductList
{
    public class InstallableItemViewModel : ProductItemViewModel, IHandle<Event>
    {
        private ProductInteractionViewModel _productInteractionViewModel;

        private bool _moreInfoButtonVisibility;
        private bool _errorOccurred;

        private bool _contextItemProductInstalledVisibility;
        private bool _contextItemInstallVisibility;
        private bool _contextItemUpdateVisibility;
        private bool _contextItemProductOtherVersionsVisibility;
        private string _toolTipText;

        private ProductListViewModel _parentView;
        private ProductDetailsViewModel _productDetailsViewModel;
        private bool _contextMenuEnabled;

        public InstallableItemViewModel(ILauncherServiceLocator launcherServiceLocator, InstallationStatus installationStatus, ILauncherModule launcherModule, ProductListViewModel productListViewModel) : base(launcherServiceLocator, installationStatus, launcherModule)
        {
            // Subscribing here lets HandleAsync receive ProductEvent and GlobalStatusEvent
            // messages for this item as soon as it exists.
            EventAggregator.Subscribe(this);
            _parentView = productListViewModel;

            IsEnabled = true;
            IsProcessing = false;
            // The tooltip is built once from the product name at construction, so it does not
            // follow a later InstallationStatus replaced by ProductEventCalled.
            ToolTipText = installationStatus.Product.Name + " " + ToolTips.SeeDetailsToolTip;

            OpenProductCommand = new RelayCommand(OpenProduct);
            InstallProductCommand = new RelayCommand(InstallProduct);
            UpdateProductCommand = new RelayCommand(UpdateProduct);
            UninstallCommand = new RelayCommand(UninstallProduct);
            OpenInstallationPathCommand = new RelayCommand(OpenInstallationPath);
            OpenOtherVersionsCommand = new RelayCommand(OpenOtherVersions);
            OpenDetailsCommand = new RelayCommand(OpenProductDetails);

            // The callback is assigned in the object initializer, so it is already in place when
            // CheckInstallationStatus runs on the next statement; errors reported by that first
            // check reach this item's ExceptionRaised.
            ProductInteractionViewModel = new ProductInteractionViewModel(LauncherServiceLocator, installationStatus, launcherModule)
            {
                ExceptionRaised = ExceptionRaised
            };
            ProductInteractionViewModel.CheckInstallationStatus();

            // The details view model is built once and reused. OpenProductDetails copies the
            // current InstallationStatus and LauncherModule into it before each navigation,
            // because ProductEventCalled may have replaced the status since construction.
            _productDetailsViewModel = new ProductDetailsViewModel(LauncherServiceLocator, InstallationStatus, LauncherModule);

            // Initial menu state: the other-versions entry is shown and the menu is enabled until
            // a ProductEvent or GlobalStatusEvent recomputes them.
            ContextItemProductOtherVersionsVisibility = true;
            ContextMenuEnabled = true;
        }

        /// <summary>
        /// Invoked only by a non-processing ProductEvent that reports the Update status; nothing
        /// fires when an update stops being available.
        /// </summary>
        public UpdateStatusChanged UpdateStatusChanged { get; set; }

        public ICommand OpenProductCommand { get; set; }
        public ICommand InstallProductCommand { get; set; }
        public ICommand UpdateProductCommand { get; set; }
        public ICommand UninstallCommand { get; set; }
        public ICommand OpenInstallationPathCommand { get; set; }
        public ICommand OpenOtherVersionsCommand { get; set; }
        public ICommand OpenDetailsCommand { get; set; }

        public ProductInteractionViewModel ProductInteractionViewModel
        {
            get => _productInteractionViewModel;
            set => Set(ref _productInteractionViewModel, value);
        }

        public bool ContextItemProductInstalledVisibility
        {
            get => _contextItemProductInstalledVisibility;
            set => Set(ref _contextItemProductInstalledVisibility, value);
        }
        public bool ContextItemInstallVisibility
        {
            get => _contextItemInstallVisibility;
            set => Set(ref _contextItemInstallVisibility, value);
        }
        public bool ContextItemUpdateVisibility
        {
            get => _contextItemUpdateVisibility;
            set => Set(ref _contextItemUpdateVisibility, value);
        }
        public bool ContextItemProductOtherVersionsVisibility
        {
            get => _contextItemProductOtherVersionsVisibility;
            set => Set(ref _contextItemProductOtherVersionsVisibility, value);
        }

        public bool MoreInfoButtonVisibility
        {
            get => _moreInfoButtonVisibility;
            set => Set(ref _moreInfoButtonVisibility, value);
        }
        public bool ErrorOccurred
        {
            get => _errorOccurred;
            set => Set(ref _errorOccurred, value);
        }
        public string ToolTipText
        {
            get => _toolTipText;
            set => Set(ref _toolTipText, value);
        }
        public bool ContextMenuEnabled
        {
            get => _contextMenuEnabled;
            set => Set(ref _contextMenuEnabled, value);
        }

        /// <summary>
        /// The dialog result is cast to bool. A true result returns and leaves the error display as
        /// it is. A false result hides the more-info button, clears ErrorOccurred and restores the
        /// product's own description, undoing what ExceptionRaised set.
        /// </summary>
        public async Task OpenMoreInfoDialog()
        {
            var moreInfoDialog = (bool)await DialogHandler.ShowDialogWithResult(Definitions.Dialogs.Messages.CouldNotReachAmServer, Definitions.Dialogs.Buttons.Ok.ToUpper(), Definitions.Dialogs.Buttons.Dismiss.ToUpper(), Definitions.Dialogs.Titles.DownloadFailed);
            if (moreInfoDialog)
                return;

            MoreInfoButtonVisibility = false;
            ErrorOccurred = false;
            ProductDescription = InstallationStatus.Product.Description;
        }

        /// <summary>
        /// Clicking the title does the same as OpenDetailsCommand, passing a null parameter that
        /// OpenProductDetails does not read.
        /// </summary>
        public override void ClickedProductListItemTitle()
        {
            OpenProductDetails(null);
        }

        /// <summary>
        /// Skipped while the last matching ProductEvent marked the product as processing, so a
        /// refresh does not run during an operation in progress.
        /// </summary>
        public override void RefreshData()
        {
            if (IsProcessing)
            {
                return;
            }

            ProductInteractionViewModel.RefreshData();
        }

        /// <summary>
        /// Only ProductEvent and GlobalStatusEvent are handled; any other event type is ignored.
        /// The work is synchronous, so an already completed task is returned.
        /// </summary>
        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case ProductEvent productEvent:
                    ProductEventCalled(productEvent);
                    break;

                case GlobalStatusEvent globalStatusEvent:
                    GlobalStatusEventCalled(globalStatusEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Events are matched to this item by product name; events for any other product return
        /// without changing anything.
        /// </summary>
        private void ProductEventCalled(ProductEvent productEvent)
        {
            if (!productEvent.InstallationStatus.Product.Name.Equals(InstallationStatus.Product.Name))
            {
                return;
            }

            // The stored status is replaced before the menu is recomputed, so later actions and
            // the details page use the event's data.
            InstallationStatus = productEvent.InstallationStatus;
            IsProcessing = productEvent.IsProcessing;

            // While processing, the menu is set as Unknown: no install, update or
            // other-versions entries. UpdateAvailable keeps its previous value.
            if (productEvent.IsProcessing)
            {
                SetContextMenuItemVisibility(Utils.Enums.OperationStatusEnum.Unknown);
                return;
            }

            // Any non-processing status other than Update clears UpdateAvailable. For example, an
            // Open status sets it to false, shows the installed entries and hides the update
            // entry.
            UpdateAvailable = productEvent.StatusEnum == Utils.Enums.OperationStatusEnum.Update;

            if (productEvent.StatusEnum == Utils.Enums.OperationStatusEnum.Update)
            {
                UpdateStatusChanged?.Invoke();
            }

            SetContextMenuItemVisibility(productEvent.StatusEnum);
        }

        /// <summary>
        /// Only the Busy status disables the context menu; every other global status enables it
        /// again.
        /// </summary>
        private void GlobalStatusEventCalled(GlobalStatusEvent globalStatusEvent)
        {
            ContextMenuEnabled = !(globalStatusEvent.Status == GlobalStatusEvent.GlobalStatusEventEnum.Busy);
        }

        /// <summary>
        /// Called by the interaction view model. showError drives both the more-info button and
        /// ErrorOccurred. A null or empty message falls back to the product description, so ("",
        /// false) restores the normal display.
        /// </summary>
        private void ExceptionRaised(string failedMessage, bool showError)
        {
            MoreInfoButtonVisibility = showError;
            ProductDescription = string.IsNullOrEmpty(failedMessage) ? InstallationStatus.Product.Description : failedMessage;
            ErrorOccurred = showError;
        }

        /// <summary>
        /// Items with no product name are not opened. The page event adds the details view, and the
        /// navigation event then moves to it with the parent list view model passed alongside.
        /// </summary>
        private void OpenProductDetails(object parameter)
        {
            if (InstallationStatus.Product.Name == null)
            {
                return;
            }

            _productDetailsViewModel.InstallationStatus = InstallationStatus;
            _productDetailsViewModel.LauncherModule = LauncherModule;
            EventAggregator.PublishOnUIThreadAsync(new PageEvent(_productDetailsViewModel, true));
            EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(_productDetailsViewModel, _parentView));
        }

        private void OpenProduct(object parameter)
        {
            ProductInteractionViewModel.ProductOpen(parameter);
        }

        /// <summary>
        /// A new InstallStatusService looks up the installed version by the module's upgrade code.
        /// The folder is opened only if it exists on disk; otherwise a snackbar reports that it was
        /// not found.
        /// </summary>
        private void OpenInstallationPath(object parameter)
        {
            IInstallStatusService installStatusService = new InstallStatusService();
            var installedProductInformation = installStatusService.GetInstalledProductVersion(LauncherModule.UpgradeCode);
            string installationPath = installedProductInformation.InstallLocation;

            if (Directory.Exists(installationPath))
            {
                Process.Start(installationPath);
            }
            else
            {
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.InstallationFolderNotFound, SnackbarEvent.DefaultDurationSeconds));
            }
        }

        /// <summary>
        /// After each of install, update and uninstall is passed to the interaction view model, the
        /// shared details view model's plugin list is refreshed.
        /// </summary>
        private void UpdateProduct(object parameter)
        {
            ProductInteractionViewModel.ProductUpdate(parameter);

            _productDetailsViewModel?.RefreshPluginList();
        }

        private void InstallProduct(object parameter)
        {
            ProductInteractionViewModel.ProductInstall(parameter);

            _productDetailsViewModel?.RefreshPluginList();
        }

        private void UninstallProduct(object parameter)
        {
            // The command parameter is not forwarded; uninstall is always requested with true.
            ProductInteractionViewModel.ProductUninstall(true);

            _productDetailsViewModel?.RefreshPluginList();
        }

        /// <summary>
        /// Interaction data is refreshed first so the versions dialog starts from current state. A
        /// new ProductVersionsViewModel is built on each call, sharing this item's interaction view
        /// model, and is shown through LauncherDialogs.
        /// </summary>
        private void OpenOtherVersions(object obj)
        {
            _productInteractionViewModel.RefreshData();
            var productVersionsViewModel = new ProductVersionsViewModel(LauncherServiceLocator, InstallationStatus, LauncherModule, ProductInteractionViewModel);
            productVersionsViewModel.RefreshData();

            var dialogs = new LauncherDialogs();
            dialogs.ShowProductVersionsDialog(productVersionsViewModel);
        }

        /// <summary>
        /// Maps a status to the four context entries. Open shows only the installed entries; Update
        /// shows the installed and update entries; Install or Wait shows the install entry. Unknown
        /// hides all four, and any other status shows only other versions. Each of these cases
        /// except Unknown also shows the other-versions entry.
        /// </summary>
        private void SetContextMenuItemVisibility(Utils.Enums.OperationStatusEnum statusEnum)
        {
            ContextItemProductInstalledVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Open || statusEnum == Utils.Enums.OperationStatusEnum.Update;
            ContextItemInstallVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Install || statusEnum == Utils.Enums.OperationStatusEnum.Wait;
            ContextItemProductOtherVersionsVisibility = !(statusEnum == Utils.Enums.OperationStatusEnum.Unknown);
            ContextItemUpdateVisibility = statusEnum == Utils.Enums.OperationStatusEnum.Update;
        }
    }
}
