/*
 * Drives one plug-in or component row in a product's plug-in list. The constructor builds a
 * PluginService for the plug-in and reads from it the install state, the shown command (install,
 * update or custom), the enabled flag and the licence status. Install, update and uninstall each
 * run StartOperation, a service call and FinishOperation. Together these mark the plug-in and its
 * parent product busy and then available again through GlobalStatusEvent, and re-read the state
 * from the service. Progress arrives as InstallProgressEvent messages through the event aggregator
 * and is copied to the bound properties only when it names this plug-in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Commands;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Exceptions;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using Caliburn.Micro;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Launcher.UI.ViewModels.Plugin
{
    /// <summary>
    /// As IHandle&lt;Event&gt;, the row receives every published Event once subscribed, but it acts
    /// only on install progress.
    /// </summary>
    public class PluginItemViewModel : LauncherViewModelBase, IHandle<Event>
    {
        private readonly ILauncherModule _launcherModule;
        /// <summary>
        /// One source per row. Its token is given to the PluginService and to every download.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IPluginService _pluginService;
        /// <summary>
        /// Holds the plug-in name and the parent product name, sent as the owners of the Busy and
        /// Available global status events.
        /// </summary>
        private readonly string[] _statusOwners;
        /// <summary>
        /// Owner's callback, invoked on the UI thread once an uninstall has finished.
        /// </summary>
        private readonly PluginInstallStatusChanged _pluginInstallStatusChanged;
        private readonly IProductObject _parent;

        private TORBEDOR.License.Api.Data.Plugin _plugin;
        private string _pluginTitle;
        private string _pluginDescription;
        private Bitmap _pluginLogo;
        private OperationStatusEnum _commandStatus;
        private string _progressMessage;
        private byte _progressValue;
        private bool _pluginIsEnabled;

        private bool _isProcessing;
        private bool _isIndeterminate;
        private bool _toggleButtonVisibility;
        private bool _isUninstallable;

        private bool _contextItemProductInstalledVisibility;
        private bool _contextItemProductEnabledVisibility;
        private bool _contextItemProductDisabledVisibility;
        private ActivationStatus _activationStatus;


        public PluginItemViewModel(ILauncherServiceLocator launcherServiceLocator, TORBEDOR.License.Api.Data.Plugin plugin,
            ILauncherModule module, IProductObject parent,
            PluginInstallStatusChanged pluginInstallStatusChanged) : base(launcherServiceLocator)
        {
            // Subscribed so that install progress events published by downloads and installs reach
            // HandleAsync.
            EventAggregator.Subscribe(this);

            _launcherModule = module;
            Plugin = plugin;

            // The title is shortened for display only. Plugin.Name stays unchanged and is what
            // licence matching and progress filtering compare against.
            PluginTitle = plugin.Name.RemoveVersion().RemoveCompanyInitials();
            // The description is cut by the extension with a limit of 40 and a "..." placeholder.
            PluginDescription = plugin.Description.CutStringAndAddPlaceholder(40, "...");

            PluginLogo = _launcherModule.ProductImage;
            _parent = parent;
            _cancellationTokenSource = new CancellationTokenSource();
            // The service must exist and have read the installation path and metadata before
            // ValidateEnabledStatus and SetCommandState run, because both query it.
            _pluginService = new PluginService(this.Plugin, _launcherModule, _cancellationTokenSource.Token);
            _pluginService.InitializeInstallationPathAndMetaData();

            _pluginInstallStatusChanged = pluginInstallStatusChanged;

            OpenPluginDetailsCommand = new RelayCommand(OpenPluginDetails);
            UninstallCommand = new RelayCommand(UninstallAsync);
            DisableCommand = new RelayCommand(DisablePlugin);
            EnableCommand = new RelayCommand(EnablePlugin);
            OpenInstallationPathCommand = new RelayCommand(OpenInstallPath);

            // Holds one Install and one Update entry, each named from its OperationStatusEnum text
            // and bound to the matching method of this class.
            CommandList = new ObservableCollection<OperationCommand>()
            {
                new OperationCommand(OperationStatusEnum.Install.ToString(), new RelayCommand(Install),
                    OperationStatusEnum.Install.ToString().ToUpper()),
                new OperationCommand(OperationStatusEnum.Update.ToString(), new RelayCommand(Update),
                    OperationStatusEnum.Update.ToString().ToUpper()),
            };

            ValidateEnabledStatus();
            // Must be set before any operation starts, since StartOperation and FinishOperation
            // both send it as the status owners.
            _statusOwners = new[] {Plugin.Name, parent.Name};
            SetCommandState();
            ValidateEnabledStatus();

            // Defaults suited to components: uninstallable, and without the enable/disable context
            // items.
            ContextItemProductEnabledVisibility = false;
            ContextItemProductDisabledVisibility = false;
            IsUninstallable = true;
            // The licence is checked during construction so the icon is correct on first display.
            // Components get Valid without a query.
            CheckActivationStatus();

            // Components stop here. Plug-ins are marked not uninstallable and show Enable when
            // disabled or Disable when enabled, based on the flag read above.
            if (plugin.IsComponent) return;
            IsUninstallable = false;
            ContextItemProductEnabledVisibility = !PluginIsEnabled;
            ContextItemProductDisabledVisibility = PluginIsEnabled;
        }

        public ICommand UninstallCommand { get; set; }
        public ICommand DisableCommand { get; set; }
        public ICommand EnableCommand { get; set; }
        public ICommand OpenInstallationPathCommand { get; set; }
        public ICommand OpenPluginDetailsCommand { get; set; }


        public TORBEDOR.License.Api.Data.Plugin Plugin
        {
            get { return _plugin; }
            set { Set(ref _plugin, value); }
        }

        public string PluginTitle
        {
            get { return _pluginTitle; }
            set { Set(ref _pluginTitle, value); }
        }

        public string PluginDescription
        {
            get { return _pluginDescription; }
            set { Set(ref _pluginDescription, value); }
        }

        public Bitmap PluginLogo
        {
            get { return _pluginLogo; }
            set { Set(ref _pluginLogo, value); }
        }

        public bool PluginIsEnabled
        {
            get { return _pluginIsEnabled; }
            set { Set(ref _pluginIsEnabled, value); }
        }

        public OperationStatusEnum CommandStatus
        {
            get { return _commandStatus; }
            set { Set(ref _commandStatus, value); }
        }

        public byte ProgressValue
        {
            get { return _progressValue; }
            set { Set(ref _progressValue, value); }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            set { Set(ref _progressMessage, value); }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { Set(ref _isProcessing, value); }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { Set(ref _isIndeterminate, value); }
        }

        public bool ToggleButtonVisibility
        {
            get { return _toggleButtonVisibility; }
            set { Set(ref _toggleButtonVisibility, value); }
        }

        public bool IsUninstallable
        {
            get { return _isUninstallable; }
            set { Set(ref _isUninstallable, value); }
        }

        public bool ContextItemProductInstalledVisibility
        {
            get { return _contextItemProductInstalledVisibility; }
            set { Set(ref _contextItemProductInstalledVisibility, value); }
        }

        public bool ContextItemProductEnabledVisibility
        {
            get { return _contextItemProductEnabledVisibility; }
            set { Set(ref _contextItemProductEnabledVisibility, value); }
        }

        public bool ContextItemProductDisabledVisibility
        {
            get { return _contextItemProductDisabledVisibility; }
            set { Set(ref _contextItemProductDisabledVisibility, value); }
        }

        public ObservableCollection<OperationCommand> CommandList { get; set; }

        public ActivationStatus ActivationStatus
        {
            get { return _activationStatus; }
            set
            {
                Set(ref _activationStatus, value);
                // Icon and CanShowLicenseErrorDialog are computed from this status, so their
                // change notices are raised by hand here. By Caliburn.Micro's Can-prefix
                // convention, the second also enables or disables the ShowLicenseErrorDialog
                // action.
                NotifyOfPropertyChange(nameof(Icon));
                NotifyOfPropertyChange(nameof(CanShowLicenseErrorDialog));
            }
        }

        /// <summary>
        /// Valid maps to a check circle, Warning to an alert, and Invalid or any other value to an
        /// alert circle.
        /// </summary>
        public PackIconKind Icon => ActivationStatus == ActivationStatus.Valid ? PackIconKind.CheckCircle
            : ActivationStatus == ActivationStatus.Warning ? PackIconKind.Alert : PackIconKind.AlertCircle;

        public bool CanShowLicenseErrorDialog => ActivationStatus != ActivationStatus.Valid;

        /// <summary>
        /// Shows why the plug-in's licence is not valid; Retry reads the licences again.
        /// </summary>
        public void ShowLicenseErrorDialog()
        {
            // CheckActivationStatus is passed as the retry action, so the dialog's Retry re-reads
            // the licences on a worker thread, updating ActivationStatus and the icon. The dialog
            // closes after that read returns.
            var reason = ActivationStatus == ActivationStatus.Warning
                ? "All activations of your license for this plugin are in use."
                : "You have no license for this plugin.";
            var licenseActivationIssueDialogViewModel = new LicenseActivationIssueDialogViewModel(LauncherServiceLocator, Plugin.Name, reason, CheckActivationStatus);
            new LauncherDialogs().ShowLicenseActivationIssueDialog(licenseActivationIssueDialogViewModel);
        }

        protected CancellationTokenSource CancellationTokenSource => _cancellationTokenSource ?? new CancellationTokenSource();

        public void Install(object parameter)
        {
            LogExtension.ExtendedLogging("Install plugin");
            // Starts the download and install without awaiting it. The outcome is reported through
            // events and FinishOperation.
            DownloadAndInstall(false);
        }

        public async void Update(object parameter)
        {
            // If the parent product is running, the user is first asked to save their work. Cancel
            // leaves the plug-in untouched.
            if (_launcherModule.IsProductRunning(_parent))
            {
                LogExtension.ExtendedLogging("Parent product is running: " + _parent.Name);
                if (!(bool)await DialogHandler.ShowDialogWithResult(
                        string.Format(Definitions.Dialogs.Messages.SaveYourWork, _parent.Name), Definitions.Dialogs.Buttons.Continue,
                        Definitions.Dialogs.Buttons.Cancel))
                {
                    return;
                }
            }

            LogExtension.ExtendedLogging("Update plugin");

            // The old version is removed without progress reporting. The download and install then
            // runs as an update whatever the uninstall task's outcome, so success shows the
            // updated snackbar.
            await _pluginService.UninstallPlugin(null).ContinueWith(t1 =>
            {
                DownloadAndInstall(true);
            });
        }

        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            // Only InstallProgressEvent is acted on. Any other event is ignored, and the call
            // completes at once.
            if (message is InstallProgressEvent e)
            {
                ShowProgress(e);
            }
            return Task.CompletedTask;
        }

        private void SetCommandState()
        {
            // Components always show the custom command, the toggle and the installed-only context
            // items; their install state is not queried.
            if (Plugin.IsComponent)
            {
                CommandStatus = OperationStatusEnum.Custom;
                ToggleButtonVisibility = true;
                ContextItemProductInstalledVisibility = true;
                return;
            }

            // An installed plug-in shows the custom command, unless the service reports it is not
            // the latest version. In that case the update command replaces it.
            if (_pluginService.PluginIsInstalled())
            {
                CommandStatus = OperationStatusEnum.Custom;
                ToggleButtonVisibility = true;
                ContextItemProductInstalledVisibility = true;
                
                if (!_pluginService.LatestVersion(Plugin))
                {
                    CommandStatus = OperationStatusEnum.Update;
                }
            }
            else
            {
                // When not installed, only the install command is shown, with no toggle and no
                // installed-only context items.
                CommandStatus = OperationStatusEnum.Install;
                ToggleButtonVisibility = false;
                ContextItemProductInstalledVisibility = false;
            }
        }

        /// <summary>
        /// The licences are matched as the plugin details match them (product display name equal to
        /// the plugin name): one with a free activation is valid, only used-up ones give a warning.
        /// Components have no licence of their own and count as valid. When the licences can't be
        /// read, the failure is logged and the row is invalid until a retry reads them.
        /// </summary>
        private void CheckActivationStatus()
        {
            if (Plugin.IsComponent)
            {
                ActivationStatus = ActivationStatus.Valid;
                return;
            }

            try
            {
                var licenses = LauncherServiceLocator.GetService<ILicenseService>().GetLicenses()
                    .Where(x => x.Product.DisplayName == Plugin.Name).ToList();
                // Example: one licence with 3 allowed and 3 used plus one with 5 allowed and 2
                // used gives Valid. The first alone gives Warning, and no matching licence gives
                // Invalid.
                ActivationStatus = licenses.Any(x => x.AllowedActivations > x.TotalActivations) ? ActivationStatus.Valid
                    : licenses.Any() ? ActivationStatus.Warning : ActivationStatus.Invalid;
            }
            catch (LicenseException licenseException)
            {
                LogHelper.LogError(licenseException.Message);
                ActivationStatus = ActivationStatus.Invalid;
            }
        }

        /// <summary>
        /// A component always counts as enabled; a plug-in is enabled as the product's plug-in
        /// config says.
        /// </summary>
        private void ValidateEnabledStatus()
        {
            if (!Plugin.IsComponent)
            {
                PluginIsEnabled = _pluginService.PluginIsEnabled(_parent);
            }
            else
            {
                PluginIsEnabled = true;
            }
        }

        private async void DownloadAndInstall(bool isUpdate)
        {
            // StartOperation(true) locks the network check for the download. The paths below that
            // reach FinishOperation(true) unlock it again, whether directly or through
            // ShowInstallationFailed or ShowProxyServerDialog.
            this.ProgressMessage = "Download";
            StartOperation(true);

            // A null version is passed through to the download. The returned task is awaited by
            // way of the continuation below.
            var downloadStatus = DownloadFiles(null);

            await downloadStatus.ContinueWith(async downloadTask =>
            {
                try
                {
                    // A LauncherServiceException from the download goes to ShowProxyServerDialog,
                    // which finishes the operation itself. Any other fault reaches the Result read
                    // below, which throws into the catch.
                    if (downloadTask.Status == TaskStatus.Faulted)
                    {
                        LogExtension.ExtendedLogging("Download plugin failed");
                        if (downloadTask.Exception?.InnerException is LauncherServiceException
                            launcherServiceException)
                        {
                            ShowProxyServerDialog(launcherServiceException);
                            return;
                        }
                    }

                    // A download that returns no files counts as failed, since there is nothing to
                    // install.
                    if (downloadTask.Result == null || downloadTask.Result.Count <= 0)
                    {
                        LogExtension.ExtendedLogging("Download plugin failed");
                        ShowInstallationFailed();
                        return;
                    }

                    // The downloaded files are installed in list order. The progress event shown
                    // during the install says Update or Install.
                    await InstallPlugin(downloadStatus.Result, isUpdate ? "Update" : "Install").ContinueWith(
                        installTask =>
                        {
                            // A failed install gets the error notification, not the success snackbar.
                            if (installTask.Status == TaskStatus.Faulted)
                            {
                                if (installTask.Exception?.InnerException is LauncherServiceException
                                    launcherServiceException)
                                {
                                    ShowProxyServerDialog(launcherServiceException);
                                    return;
                                }

                                LogExtension.ExtendedLogging("Install plugin failed");
                                ShowInstallationFailed();
                                return;
                            }

                            LogExtension.ExtendedLogging("Finished plugin installation");
                            // On success, the row's state is refreshed before the installed or
                            // updated snackbar is published.
                            FinishOperation(true);
                            EventAggregator.PublishOnUIThreadAsync(isUpdate
                                ? new SnackbarEvent(SnackBar.PluginUpdated)
                                : new SnackbarEvent(SnackBar.PluginInstalled));
                        });
                }
                catch (Exception)
                {
                    // Any exception in this continuation still ends the operation, so the row
                    // leaves the busy state and the network check is unlocked. No notification is
                    // shown in this case.
                    FinishOperation(true);
                }
            });
        }


        /// <summary>
        /// The version is passed through unchanged, and DownloadAndInstall passes null. The handler
        /// is given the ProductInstallation sender, the same sender ShowProgress accepts.
        /// </summary>
        private async Task<List<FileInfo>> DownloadFiles(Version version)
        {
            LogExtension.ExtendedLogging("Download plugin");
            var installationProgressHandler = new InstallationProgressHandler(EventAggregator, _launcherModule, Plugin,
                ProgressSender.ProductInstallation);
            return await installationProgressHandler.DownloadFilesAsync(version, "Download", ProductDownloadFileTypeEnum.zip, "Plugins",
                CancellationTokenSource.Token);
        }

        /// <summary>
        /// A failed download or install ends the operation with the error notification.
        /// </summary>
        private void ShowInstallationFailed()
        {
            EventAggregator.PublishOnUIThreadAsync(new NotificationEvent(Notifications.Titles.ErrorOccurred,
                string.Format(Notifications.Messages.InstallationFailed, PluginTitle),
                NotifyIconEnum.Error));
            FinishOperation(true);
        }

        private async Task InstallPlugin(List<FileInfo> files, string message)
        {
            LogExtension.ExtendedLogging("Start plugin installation");
            // The opening progress event is at 0 with the indeterminate flag set, because the
            // per-file install calls below receive no progress callback.
            EventAggregator.PublishOnUIThreadAsync(new InstallProgressEvent(message, 0, Plugin,
                OperationStatusEnum.Progress, true,
                ProgressSender.ProductInstallation));

            // Files are installed one at a time. An exception from one stops the rest and faults
            // the returned task, which the continuation in DownloadAndInstall handles as a failed
            // install.
            foreach (var file in files)
            {
                await _pluginService.InstallPlugin(file);
            }
        }

        private async void UninstallAsync(object parameter)
        {
            // Same guard as in Update: the user confirms before a running parent product loses its
            // plug-in.
            if (_launcherModule.IsProductRunning(_parent))
            {
                LogExtension.ExtendedLogging("Parent product is running: " + _parent.Name);
                if (!(bool)await DialogHandler.ShowDialogWithResult(
                    string.Format(Definitions.Dialogs.Messages.SaveYourWork, _parent.Name), Definitions.Dialogs.Buttons.Continue,
                    Definitions.Dialogs.Buttons.Cancel))
                {
                    return;
                }
            }
            
            EventAggregator.PublishOnUIThreadAsync(new InstallProgressEvent("Uninstall", 0, Plugin,
                OperationStatusEnum.Progress, true,
                ProgressSender.ProductInstallation));

            // Uninstalls download nothing, so the network check is left alone. Both uninstall
            // paths end with FinishOperation(false) to match.
            StartOperation(false);

            // Components report progress through PublishProgress; plug-ins are removed without
            // progress reporting.
            if (_plugin.IsComponent)
            {
                UninstallComponent();
            }
            else
            {
                await RemovePluginFromProduct();
            }
        }

        private void DisablePlugin(object parameter)
        {
            LogExtension.ExtendedLogging("Disable plugin for product");
            // Only the product's plug-in config and the context items change here. PluginIsEnabled
            // keeps the value read in the constructor.
            _pluginService.UpdatePluginConfig(false, _parent);
            ContextItemProductEnabledVisibility = true;
            ContextItemProductDisabledVisibility = false;
            EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.PluginDisabled));
        }

        private void EnablePlugin(object parameter)
        {
            LogExtension.ExtendedLogging("Enable plugin for product");
            // Mirror of DisablePlugin: the config is set to enabled and the context items swap
            // back.
            _pluginService.UpdatePluginConfig(true, _parent);
            ContextItemProductEnabledVisibility = false;
            ContextItemProductDisabledVisibility = true;
            EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.PluginEnabled));
        }

        private async void UninstallComponent()
        {
            // The continuation runs whether the uninstall succeeded or failed, so the row leaves
            // the busy state either way.
            await _pluginService.UninstallPlugin(new ProgressStatus(PublishProgress)).ContinueWith(t1 =>
            {
                LogExtension.ExtendedLogging("Finished remove plugin license");
                FinishOperation(false);
                // The owner's callback is marshalled to the UI thread because the continuation may
                // run on a thread-pool thread.
                Execute.OnUIThread(() => { _pluginInstallStatusChanged(); });
            });
        }

        /// <summary>
        /// Same as UninstallComponent but without progress reporting. It returns a Task, so
        /// UninstallAsync awaits it.
        /// </summary>
        private async Task RemovePluginFromProduct()
        {
            await _pluginService.UninstallPlugin(null).ContinueWith(t1 =>
            {
                LogExtension.ExtendedLogging("Finished remove plugin license");
                FinishOperation(false);
                Execute.OnUIThread(() => { _pluginInstallStatusChanged(); });
            });
        }

        private void OpenInstallPath(object parameter)
        {
            LogExtension.ExtendedLogging("Open install path");
            // If the folder does not exist, a snackbar reports it instead of starting a process.
            if (Directory.Exists(_pluginService.InstallationPath))
            {
                Process.Start(_pluginService.InstallationPath);
                return;
            }

            LogExtension.ExtendedLogging("installation folder not found");
            EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(SnackBar.InstallationFolderNotFound));
        }

        private void ShowProgress(InstallProgressEvent installProgressEvent)
        {
            // Progress from other plug-ins, other products or other senders is dropped. A matching
            // event must agree on both name and description.
            if (!installProgressEvent.Product.Name.Equals(Plugin.Name) ||
                installProgressEvent.Sender != ProgressSender.ProductInstallation) return;

            if (!installProgressEvent.Product.Name.Equals(Plugin.Name) ||
                !installProgressEvent.Product.Description.Equals(Plugin.Description)) return;

            // The event's ProgressBarMode becomes IsIndeterminate, so true shows a running bar
            // without a value.
            CommandStatus = installProgressEvent.OperationStatusEnum;
            ProgressValue = installProgressEvent.Progress;
            ProgressMessage = installProgressEvent.Message;
            IsIndeterminate = installProgressEvent.ProgressBarMode;
        }

        private void StartOperation(bool networkCheckEnabled)
        {
            // The row shows progress from 0, hides the installed-only context items and reports
            // the plug-in and its parent as busy.
            CommandStatus = OperationStatusEnum.Progress;
            ProgressValue = 0;
            ContextItemProductInstalledVisibility = false;
            IsProcessing = true;
            if (networkCheckEnabled)
                NetworkCheck.Instance.CheckIsLocked = true;
            EventAggregator.PublishOnUIThreadAsync(new GlobalStatusEvent(GlobalStatusEvent.GlobalStatusEventEnum.Busy,
                _statusOwners,
                GlobalStatusEvent.OwnerType.Plugin));
        }

        private void FinishOperation(bool networkCheckEnabled)
        {
            // The path and metadata are read again first, so SetCommandState sees the new install
            // state and picks Install, Update or the custom command.
            _pluginService.InitializeInstallationPathAndMetaData();
            SetCommandState();
            IsProcessing = false;
            ProgressMessage = string.Empty;
            ProgressValue = 0;
            // A final progress event carries the new command status with the indeterminate flag
            // cleared, so other listeners can reset their progress display for this plug-in.
            EventAggregator.PublishOnUIThreadAsync(new InstallProgressEvent(string.Empty, 0, Plugin, CommandStatus, false,
                ProgressSender.ProductInstallation));
            EventAggregator.PublishOnUIThreadAsync(new GlobalStatusEvent(GlobalStatusEvent.GlobalStatusEventEnum.Available,
                _statusOwners,
                GlobalStatusEvent.OwnerType.Plugin));

            if (!networkCheckEnabled)
                return;
            NetworkCheck.Instance.CheckIsLocked = false;
            // After unlocking, whether the network check keeps running follows whether the main
            // window is in the tray.
            NetworkCheck.Instance.CheckIsRunning = ((LauncherWindowManager) WindowManager).WindowIsInTray;
        }

        private void OpenPluginDetails(object o)
        {
            // Components have no details dialog, so the command does nothing for them.
            if (Plugin.IsComponent) return;
            LogExtension.ExtendedLogging("Show plugin details");
            var pluginDetailsViewModel = new PluginDetailsViewModel(LauncherServiceLocator, Plugin);
            var commonProductDialogs = new LauncherDialogs();
            commonProductDialogs.ShowPluginDetailsDialog(pluginDetailsViewModel);
        }

        /// <summary>
        /// Only the progress value is used. The message and busy flag from the service are ignored.
        /// </summary>
        private void PublishProgress(string message, byte progress, bool isBusy)
        {
            ProgressValue = progress;
            IsIndeterminate = false;
        }

        private void ShowProxyServerDialog(LauncherServiceException launcherServiceException)
        {
            LogHelper.LogError(launcherServiceException.Message);
            // The proxy login dialog is shown only for proxy authentication errors, recognised by
            // HTTP 407 or its name in the message; other service errors end as a failed installation.
            if (launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredId) ||
                launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredStatusCode))
            {
                var proxyServerLoginDialogViewModel = new ProxyServerLoginDialogViewModel(LauncherServiceLocator);
                var specialDialogs = new LauncherDialogs();

                // The dialog is opened through the UI thread because callers reach this method
                // from inside task continuations. The operation is finished afterwards so the row
                // leaves the busy state.
                Execute.OnUIThread(() =>
                {
                    specialDialogs.ShowProxyServerLoginDialog(proxyServerLoginDialogViewModel);
                });
                FinishOperation(true);
            }
            else
            {
                ShowInstallationFailed();
            }
        }
    }
}
