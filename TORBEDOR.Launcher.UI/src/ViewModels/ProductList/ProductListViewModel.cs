/*
 * Drives the product list screen. It builds one item view model for each installable product in
 * LauncherService.ProductModuleMapping and switches between a busy panel and the list panel. A
 * GlobalStatusEvent disables items or marks them as processing. A ProductRefreshEvent starts an
 * update check: it either offers a launcher update or, after a one-second delay, reloads the
 * product mapping on a background task, rebuilds the items and refreshes. The _isBusy flag decides
 * whether RefreshData touches the items, and SessionManager.UpdateDialogShown stops RefreshData
 * from offering the update dialog once it has been answered.
 */
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.Util.Session;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Helpers;
using Caliburn.Micro;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace TORBEDOR.Launcher.UI.ViewModels.ProductList
{
    /// <summary>
    /// Exported under LauncherViewModelBase, so MEF imports that ask for the base type receive this
    /// view model.
    /// </summary>
    [Export(typeof(LauncherViewModelBase))]
    public class ProductListViewModel : LauncherViewModelBase,
        IHandle<Event>
    {
        #region Fields

        private string _updateAvailable;
        /// <summary>
        /// True when at least one item reports UpdateAvailable; recomputed on every
        /// UpdateStatusChanged call.
        /// </summary>
        private bool _updateIsRequired;
        private string _busyIndicatorText;
        private bool _visibilityBusyStackPanel;
        private bool _visibilityListStackPanel;
        private bool _visibilityNoInternetConnection;
        private bool _updateCheckIsEnabled;
        /// <summary>
        /// Holds whether the last GlobalStatusEvent was Busy; while true, RefreshData leaves the
        /// item view models untouched.
        /// </summary>
        private bool _isBusy;

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes first so that HandleAsync receives status and refresh events.
        /// ProductItemViewModels starts null, so products are loaded as part of construction.
        /// </summary>
        public ProductListViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            EventAggregator.Subscribe(this);
            _isBusy = false;
            UpdateCheckIsEnabled = true;
            if (ProductItemViewModels == null)
            {
                GetProductsFromService();
            }
        }

        #endregion

        #region Properties

        public override string ViewName => ViewTitles.ProductListView;

        public override bool NavigationEnabled => false;

        public string UpdateAvailable
        {
            get => _updateAvailable;
            set => Set(ref _updateAvailable, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Items are refreshed only when no global busy status is in effect; the update summary
        /// and busy panel are re-evaluated either way, the update dialog only until it has been
        /// shown once in this run.
        /// </summary>
        public override void RefreshData()
        {
            if (!_isBusy)
            {
                // Needs the collection to exist; GetProductsFromService creates it in the
                // constructor, and a null collection would throw here.
                foreach (var productItemViewModel in ProductItemViewModels)
                {
                    productItemViewModel.RefreshData();
                }
            }

            UpdateStatusChanged();
            if (!SessionManager.UpdateDialogShown)
            {
                ShowUpdateDialogIfPermitted();
            }

            // Shows the busy panel with Status.BusyUpdatingLauncher while the launcher itself is
            // updating; otherwise it shows the list with empty busy text.
            ChangeViewState(UpdateService.IsUpdating, UpdateService.IsUpdating ? Status.BusyUpdatingLauncher : string.Empty);
        }

        public string BusyIndicatorText
        {
            get => _busyIndicatorText;
            set => Set(ref _busyIndicatorText, value);
        }

        /// <summary>
        /// This and VisibilityListStackPanel are set only in ChangeViewState, and always to
        /// opposite values.
        /// </summary>
        public bool VisibilityBusyStackPanel
        {
            get => _visibilityBusyStackPanel;
            set => Set(ref _visibilityBusyStackPanel, value);
        }

        public bool VisibilityListStackPanel
        {
            get => _visibilityListStackPanel;
            set => Set(ref _visibilityListStackPanel, value);
        }

        public bool VisibilityNoInternetConnection
        {
            get => _visibilityNoInternetConnection;
            set => Set(ref _visibilityNoInternetConnection, value);
        }

        /// <summary>
        /// Cleared while a busy GlobalStatusEvent names owners other than an item's product, and
        /// set again when a later status is not busy.
        /// </summary>
        public bool UpdateCheckIsEnabled
        {
            get => _updateCheckIsEnabled;
            set => Set(ref _updateCheckIsEnabled, value);
        }

        #endregion

        #region Actions

        [STAThread]
        public void CheckUpdateAvailable()
        {
            try
            {
                // Reloads the module-to-product mapping on a thread-pool task so the UI thread
                // does not wait. Load errors are caught inside the task.
                Task.Run(() =>
                {
                    try
                    {
                        LauncherService.SetModuleAndProductMapping();
                    }
                    catch (LauncherServiceException e)
                    {
                        LogHelper.LogError(e.Message);

                        // A proxy authentication failure is recognised when its id or status code
                        // appears in the message text. It opens the proxy login dialog instead of
                        // the generic connection-failed popup.
                        if (e.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredId) || e.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredStatusCode))
                        {
                            var proxyServerLoginDialogViewModel = new ProxyServerLoginDialogViewModel(LauncherServiceLocator);
                            var specialDialogs = new LauncherDialogs();
                            // The task runs off the UI thread, so the dialog has to be marshalled
                            // onto it.
                            Execute.OnUIThread(() => { specialDialogs.ShowProxyServerLoginDialog(proxyServerLoginDialogViewModel); });
                        }
                        else
                        {
                            EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent(e.Message + Definitions.Dialogs.Messages.ConnectionFailed, Definitions.Dialogs.Titles.ConnectionFailed, Definitions.Dialogs.Buttons.Continue));
                        }
                    }
                }).ContinueWith(t =>
                {
                    // ContinueWith without options runs whether the load succeeded or failed, so
                    // the list is always rebuilt from whatever mapping is current. Collection
                    // changes are marshalled inside GetProductsFromService.
                    GetProductsFromService();
                    RefreshData();
                    EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.UpdateCheckComplete, Definitions.Dialogs.Buttons.Ok.ToUpper(), () => { }, SnackbarEvent.DefaultDurationSeconds));
                    // Runs after RefreshData, which may have set the busy state itself, so the
                    // list panel is shown regardless.
                    ChangeViewState(false);
                });
            }
            catch (LauncherServiceException e)
            {
                LogHelper.LogError(e.Message);
                EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent(e.Message + Definitions.Dialogs.Messages.ConnectionFailed, Definitions.Dialogs.Titles.ConnectionFailed, Definitions.Dialogs.Buttons.Continue));
            }
        }

        /// <summary>
        /// Null until GetProductsFromService first runs; after that this class only clears and
        /// refills the same instance.
        /// </summary>
        public ObservableCollection<ProductItemViewModel> ProductItemViewModels { get; set; }

        #endregion

        #region IHandle implementations

        /// <summary>
        /// Handles events synchronously and returns a completed task; any other Event type is
        /// ignored.
        /// </summary>
        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case GlobalStatusEvent e:
                    GlobalStatusEventCalled(e);
                    break;
                case ProductRefreshEvent _:
                    CheckForUpdates();
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Offers the launcher update when UpdateService reports one for
        /// SettingsConfiguration.LatestVersion. Because the method is async void, callers continue
        /// while the dialog is open. If UpdateService cannot be constructed, an
        /// UpdateServerNotAvailable status and a StatusBarEvent are published instead, and no
        /// dialog appears.
        /// </summary>
        public async void ShowUpdateDialogIfPermitted()
        {
            var settingsConfiguration = new SettingsConfiguration();
            UpdateService updateService;
            try
            {
                updateService = new UpdateService();
            }
            catch (RepoServiceException)
            {
                LauncherStatusService.Instance.AddStatus(LauncherStatusDefinitions.UpdateServerNotAvailable);
                EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
                return;
            }

            if (!updateService.IsUpdateAvailable(settingsConfiguration.LatestVersion)) return;

            var dialogHandler = new LauncherDialogs();

            var result =
                await dialogHandler.ShowDialogWithResult(
                    string.Format(Definitions.Dialogs.Messages.UpdateAvailable, settingsConfiguration.LatestVersion), Definitions.Dialogs.Buttons.Install,
                    Definitions.Dialogs.Buttons.NotNow, Definitions.Dialogs.Titles.UpdateAvailable);

            // Recorded only after the user answers; from then on RefreshData no longer offers the
            // dialog.
            SessionManager.UpdateDialogShown = true;

            // The dialog result is cast to bool. False means the user declined, which shows the
            // skipped snackbar and the list; true opens the updater dialog with the same
            // updateService.
            if (!(bool)result)
            {
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.UpdateSkippedForNow, Definitions.Dialogs.Buttons.Ok.ToUpper(), () => { }, SnackbarEvent.DefaultDurationSeconds));

                ChangeViewState(false);
                return;
            }

            dialogHandler.ShowUpdaterDialog(new UpdaterDialogViewModel(LauncherServiceLocator, updateService));
        }

        /// <summary>
        /// A pending launcher update takes priority: the update dialog is shown and the product
        /// check is skipped. Otherwise the busy panel appears with Status.BusyUpdatingProducts, and
        /// CheckUpdateAvailable runs one second later.
        /// </summary>
        public void CheckForUpdates()
        {
            UpdateService updateService = null;
            try
            {
                var repoService = new UpdateDataService();
                updateService = new UpdateService(repoService);
                if (repoService.IsInitialized)
                {
                    var latestVersion = repoService.LatestVersion;
                    if (latestVersion != null)
                    {
                        var settingsConfiguration = new SettingsConfiguration { LatestVersion = latestVersion.ToString() };
                    }
                }
            }
            catch (RepoServiceException)
            {
                LauncherStatusService.Instance.AddStatus(LauncherStatusDefinitions.UpdateServerNotAvailable);
                EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
            }

            // updateService stays null when construction threw RepoServiceException, and that case
            // counts as no update available.
            var isUpdateAvailable = updateService != null && updateService.IsUpdateAvailable(null);

            if (isUpdateAvailable)
            {
                ShowUpdateDialogIfPermitted();
                return;
            }

            ChangeViewState(true, Status.BusyUpdatingProducts);
            TimeHelper.ExecuteWithDelay(CheckUpdateAvailable, TimeSpan.FromSeconds(1));
        }

        #endregion

        #region Private and Protected Methods

        /// <summary>
        /// For each item, if the item's product name is among the event's StatusOwners, the item
        /// shows processing while busy. Every other item is disabled while busy and re-enabled
        /// otherwise, and the update-check button follows the same rule.
        /// </summary>
        private void GlobalStatusEventCalled(GlobalStatusEvent globalStatusEvent)
        {
            foreach (var productItemViewModel in ProductItemViewModels)
            {
                // Assigned inside the loop, so with an empty product list _isBusy keeps its
                // previous value.
                _isBusy = globalStatusEvent.Status == GlobalStatusEvent.GlobalStatusEventEnum.Busy;

                if (globalStatusEvent.StatusOwners.Any(x => x.Equals(productItemViewModel.InstallationStatus.Product.Name)))
                {
                    productItemViewModel.IsProcessing = _isBusy;
                }
                else
                {
                    productItemViewModel.IsEnabled = !_isBusy;
                    UpdateCheckIsEnabled = !_isBusy;
                }
            }
        }

        /// <summary>
        /// Also handed to each item as its UpdateStatusChanged callback, so items can re-evaluate
        /// the summary themselves. For example, if one of three items has UpdateAvailable, the
        /// label becomes the upper-cased update text and UpdateAvailableEvent(true) is published.
        /// </summary>
        private void UpdateStatusChanged()
        {
            _updateIsRequired = ProductItemViewModels.Any(x => x.UpdateAvailable);
            UpdateAvailable = _updateIsRequired ? Labels.UpdateAvailable.ToUpper() : Labels.NoUpdates.ToUpper();
            EventAggregator.PublishOnUIThreadAsync(new UpdateAvailableEvent(_updateIsRequired));
        }

        /// <summary>
        /// Rebuilds the list from LauncherService.ProductModuleMapping. Existing items are disposed
        /// and removed, then one InstallableItemViewModel is added for each entry whose module type
        /// is Installable. Entries with a null value or another module type are skipped. Any
        /// exception is logged and ends the rebuild.
        /// </summary>
        private void GetProductsFromService()
        {
            try
            {
                if (ProductItemViewModels == null)
                {
                    // Caliburn's Execute.OnUIThread blocks until the action has run, so the
                    // collection exists before the loop below adds to it.
                    Execute.OnUIThread(() => { ProductItemViewModels = new ObservableCollection<ProductItemViewModel>(); });
                }
                else
                {
                    ClearItems();
                }

                foreach (var product in LauncherService.ProductModuleMapping)
                {
                    // Each product gets its own InstallationStatus instance, so no two items share
                    // one.
                    var installationStatus = new Contract.Data.InstallationStatus { Product = product.Key };

                    if (product.Value?.ModuleType == Contract.Enums.ModuleTypeEnum.Installable)
                    {
                        Execute.OnUIThread(() =>
                        {
                            ProductItemViewModels.Add(new InstallableItemViewModel(LauncherServiceLocator, installationStatus,
                                product.Value, this)
                            { UpdateStatusChanged = UpdateStatusChanged });
                        });
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.GetAllMessages(true));
            }
        }

        /// <summary>
        /// Omitting busyText clears the indicator text, as the calls that end a busy phase do.
        /// </summary>
        private void ChangeViewState(bool isBusy, string busyText = "")
        {
            BusyIndicatorText = busyText;
            VisibilityBusyStackPanel = isBusy;
            VisibilityListStackPanel = !isBusy;
        }

        private void ClearItems()
        {
            // Items are disposed on the calling thread before the collection is cleared on the UI
            // thread.
            foreach (var productItemViewModel in ProductItemViewModels) productItemViewModel.Dispose();
            Execute.OnUIThread(() => { ProductItemViewModels.Clear(); });
        }

        #endregion
    }
}
