/*
 * Drives the install, update, open and uninstall commands for one product in the launcher UI and
 * reports their progress through bound properties. The commands in CommandList call
 * ProductInstall, ProductUpdate or ProductOpen. Install and update both go through
 * DownloadAndInstall, which downloads the package files, installs them, configures the product and
 * refreshes its status. ProductUninstall removes the product and deactivates its licence. Each
 * long operation is bracketed by StartOperation and FinishOperation, which publish busy and
 * available events and set CommandStatus from the refreshed InstallationStatus. Progress arrives
 * as InstallProgressEvent messages through HandleAsync. A lost connection cancels the shared
 * CancellationTokenSource whose token every running operation received.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Provider;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Commands;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Helpers;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.Core
{
    /// <summary>
    /// Name: ProductInteractionViewModel
    /// Description: View model for product interaction UI
    /// </summary>
    public class ProductInteractionViewModel : LauncherViewModelBase, IHandle<TORBEDOR.Wpf.Common.UI.Events.Event>
    {
        #region Private Fields

        /// <summary>
        /// Chooses which command or state the view shows. It is written by SetOperationStatus, by
        /// ShowProgress from incoming events, and by the up-to-date label pair ShowUpToDateLabel
        /// and HideUpToDateLabel.
        /// </summary>
        private OperationStatusEnum _commandStatus;
        private bool _isProcessing;
        private bool _operationEnabled;
        private string _operationLabelText;
        private string _progressMessage;
        /// <summary>
        /// Holds a byte, so progress values are limited to 0 through 255. It is copied from
        /// InstallProgressEvent.Progress and reset to 0 at the start and end of every operation.
        /// </summary>
        private byte _progressValue;
        private bool _isIndeterminate;

        private ObservableCollection<Version> _releaseVersions;
        private Version _selectedReleaseVersion;
        /// <summary>
        /// Shared by downloads, installs and uninstalls through CancellationTokenSource.Token.
        /// ConnectionStatusChanged replaces it, so a token read before the replacement belongs to
        /// the canceled source and one read after it does not.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Constructor for ProductInteractionViewModel
        /// </summary>
        public ProductInteractionViewModel(ILauncherServiceLocator launcherServiceLocator, 
            InstallationStatus installationStatus, ILauncherModule launcherModule) : base(launcherServiceLocator)
        {
            // Registers this instance for HandleAsync. From then on it receives every
            // GlobalStatusEvent and InstallProgressEvent published, including those it publishes
            // itself.
            EventAggregator.Subscribe(this);

            InstallationStatus = installationStatus;
            LauncherModule = launcherModule;

            IsProcessing = false;
            ProgressMessage = string.Empty;
            ProgressValue = 0;

            OperationEnabled = true;

            NetworkCheck.Instance.ConnectionStatusChanged += ConnectionStatusChanged;

            // The current connection state overrides the default set above. Later changes arrive
            // through ConnectionStatusChanged, which is subscribed on the line before.
            OperationEnabled = NetworkCheck.Instance.ConnectionIsValid;

            // Each command is keyed by an OperationStatusEnum name, the same values
            // SetOperationStatus assigns to CommandStatus. Wait and Progress have no command in
            // this list.
            CommandList = new ObservableCollection<OperationCommand>
            {
                new OperationCommand(
                    OperationStatusEnum.Install.ToString(),
                    new RelayCommand(ProductInstall), Labels.Install.ToUpper()),
                new OperationCommand(
                    OperationStatusEnum.Open.ToString(),
                    new RelayCommand(ProductOpen), Labels.Open.ToUpper()),
                new OperationCommand(
                    OperationStatusEnum.Update.ToString(),
                    new RelayCommand(ProductUpdate), Labels.Update.ToUpper()),
            };
        }

        #endregion Constructor

        #region Additional Properties

        /// <summary>
        /// Property to access the launcher module
        /// </summary>
        protected ILauncherModule LauncherModule { get; set; }

        /// <summary>
        /// Property to access installation status
        /// </summary>
        protected InstallationStatus InstallationStatus { get; set; }

        /// <summary>
        /// Property to access the cancellation token source
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource => _cancellationTokenSource;

        #endregion Additional Properties

        #region Public Properties

        /// <summary>
        /// Invoked with a label and a flag: StartOperation passes an empty label and false, and a
        /// download failure passes DownloadErrorItemLabel and true. It is called without a null
        /// check, so it must be assigned before any operation starts.
        /// </summary>
        public InstallationFailed ExceptionRaised { get; set; }

        /// <summary>
        /// Enables the command list
        /// </summary>
        public ObservableCollection<OperationCommand> CommandList { get; set; }

        /// <summary>
        /// Object name for binding
        /// </summary>
        public override string ViewName => "ProductInteractionViewModel";

        /// <summary>
        /// Collection of all release versions
        /// </summary>
        public ObservableCollection<Version> ReleaseVersions
        {
            get => _releaseVersions;
            set => Set(ref _releaseVersions, value);
        }

        /// <summary>
        /// Attribute to check current selected release version
        /// </summary>
        public Version SelectedReleaseVersion
        {
            // DownloadAndInstall reads this only once, at its start. A null value means the newest
            // release of the product is configured after installation.
            get => _selectedReleaseVersion;
            set => Set(ref _selectedReleaseVersion, value);
        }

        /// <summary>
        /// Attribute to check current Command status
        /// </summary>
        public OperationStatusEnum CommandStatus
        {
            get => _commandStatus;
            set => Set(ref _commandStatus, value);
        }

        /// <summary>
        /// Property for progress bar value
        /// </summary>
        public byte ProgressValue
        {
            get => _progressValue;
            set => Set(ref _progressValue, value);
        }

        /// <summary>
        /// Property for progress bar message
        /// </summary>
        public string ProgressMessage
        {
            get => _progressMessage;
            set => Set(ref _progressMessage, value);
        }

        /// <summary>
        /// Property for progress bar mode
        /// </summary>
        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set => Set(ref _isIndeterminate, value);
        }

        /// <summary>
        /// Attribute to check processing status
        /// </summary>
        public bool IsProcessing
        {
            // Set to true by StartOperation and to false by FinishOperation. ShowProgress also
            // sets it from each event. ConnectionStatusChanged reads it to decide whether a
            // running operation has to be finished.
            get => _isProcessing;
            set => Set(ref _isProcessing, value);
        }

        /// <summary>
        /// Attribute to check processing status
        /// </summary>
        public bool OperationEnabled
        {
            // Turns false when the connection is lost, or when a GlobalStatusEvent reports that
            // another owner is busy.
            get => _operationEnabled;
            set => Set(ref _operationEnabled, value);
        }

        /// <summary>
        /// Attribute to set operation label text 
        /// (used for up to date state)
        /// </summary>
        public string OperationLabelText
        {
            // Switches between the up-to-date label and the wait label through ShowUpToDateLabel
            // and HideUpToDateLabel.
            get => _operationLabelText;
            set => Set(ref _operationLabelText, value);
        }

        #endregion Public Properties

        #region Override Methods

        public override void RefreshData()
        {
            // Rereads the status from the module and republishes it as a ProductEvent, so bound
            // views and other subscribers see the current state.
            CheckInstallationStatus();
        }

        #endregion Override Methods

        #region Public Methods

        // ReSharper disable once AsyncVoidMethod - reason: data binding
        /// <summary>
        /// Command to install a product
        /// </summary>
        /// <param name="parameter">command parameter</param>
        public async void ProductInstall(object parameter)
        {
            // A null parameter means the call came from the command itself. Only then is the
            // environment checked. The dialog path calls this method again with true, and that
            // call skips the check.
            LogExtension.ExtendedLogging("Start install process");
            // When the environment is missing, parameter becomes false so the install block below
            // is skipped. Installation then resumes only if the user picks the dialog's second
            // answer, which calls ProductInstall(true).
            if (parameter == null 
                && LauncherModule.EnvironmentRequired 
                && EnvironmentMissing())
            {
                //Do nothing...wait for result
                parameter = false; 
                //Show dialog for missing environment
                await ShowMissingEnvironmentDialog();
            }

            if (parameter == null || parameter.Equals(true))
            {
                var installationPath = GetInstallationPath();

                // A true result means the user declined or a restart with admin rights was
                // requested. In both cases nothing is downloaded in this process.
                if (await AdminRightsAreRequired(installationPath, true)) return;
                // Passing false marks this as a fresh install, which later activates the licence.
                // ProductUpdate passes true instead.
                DownloadAndInstall(false);
            }
        }

        /// <summary>
        /// Command to update product
        /// </summary>
        /// <param name="parameter"><c>object</c> that will be passed <c>null</c> as default</param>
        public void ProductUpdate(object parameter)
        {
            // Unlike installation, an update runs neither the environment check nor the admin
            // rights check before downloading.
            LogExtension.ExtendedLogging("Start update process");

            DownloadAndInstall(true);
        }

        public void ProductOpen(object parameter)
        {
            // Hands the product from the current InstallationStatus to the module. The shown code
            // does no checks or progress handling here.
            LauncherModule.StartProduct(InstallationStatus.Product);
        }

        // ReSharper disable once AsyncVoidMethod - reason: data binding
        /// <summary>
        /// Uninstall product
        /// </summary>
        public async void ProductUninstall(bool withDialog = true)
        {
            LogExtension.ExtendedLogging("Start uninstall product " + InstallationStatus.Product.Name);

            // Callers that pass withDialog as false skip the confirmation, and the uninstall
            // counts as confirmed.
            bool uninstallResult = true;

            if (withDialog)
            {
                // The dialog result is cast to bool, so a false result ends the uninstall at the
                // check below.
                uninstallResult = (bool)await DialogHandler.ShowDialogWithResult(
                    string.Format(Definitions.Dialogs.Messages.DoYouWantToUninstall, InstallationStatus.Product.Name), "YES", "NO", "");

                LogExtension.ExtendedLogging(
                    "Uninstall dialog: " + Definitions.Dialogs.Messages.DoYouWantToUninstall);
            }

            if (!uninstallResult)
            {
                return;
            }

            // Passing false selects the uninstall wording of the admin rights dialog.
            if (await AdminRightsAreRequired(GetInstallationPath(), false)) return;

            // Stopping the executable first lets the running check below pass without a prompt
            // when the stop succeeds.
            if (LauncherModule.StopProcessBeforeOperation)
            {
                var processUtil = new ProcessUtil();
                processUtil.StopProcess(LauncherModule.ExecutableFileName);
            }

            LogExtension.ExtendedLogging("Confirmed to uninstall product");

            // The save-your-work dialog is shown again after each Continue until the product no
            // longer runs. Cancel leaves the method before any operation starts.
            while (LauncherModule.IsProductRunning(InstallationStatus.Product))
            {
                LogExtension.ExtendedLogging("Product is running and can't uninstall");

                if (!(bool)await DialogHandler.ShowDialogWithResult(
                    string.Format(Definitions.Dialogs.Messages.SaveYourWork, InstallationStatus.Product.Name),
                    Definitions.Dialogs.Buttons.Continue, Definitions.Dialogs.Buttons.Cancel, ""))
                {
                    return;
                }
            }

            // Passing false leaves NetworkCheck unlocked, which matches FinishOperation(false) in
            // the continuation.
            StartOperation(false);
            ProgressValue = 0;

            // The ProductInstallation sender lets ShowProgress in this view accept the uninstall
            // progress.
            var installationProgressHandler = new InstallationProgressHandler(EventAggregator, LauncherModule,
                InstallationStatus.Product, ProgressSender.ProductInstallation);
            // The continuation runs whether or not the uninstall succeeds. When the task faulted
            // or was canceled, its result is not read and FinishOperation reads the status again.
            await installationProgressHandler.UninstallProductAsync(
                    InstallationStatus.InstalledVersion.Version, "Uninstall", CancellationTokenSource.Token,
                    new ModuleParameterProviderUi(InstallationStatus, LicenseService))
                .ContinueWith(task =>
                {
                    LogExtension.ExtendedLogging("Product uninstalled");

                    LogExtension.ExtendedLogging("Deactivate license");
                    // The licence is deactivated before task.Result is read, so it is released
                    // even when the uninstall faulted or was canceled.
                    LauncherModule.Deactivate(LicenseService);

                    if (task.IsFaulted)
                    {
                        LogHelper.LogError($"Uninstall of {InstallationStatus.Product.Name} failed. {task.Exception?.InnerException?.Message}");
                    }
                    else if (!task.IsCanceled)
                    {
                        InstallationStatus = task.Result;
                    }

                    LogExtension.ExtendedLogging("Finished uninstall of " + InstallationStatus.Product.Name);

                    // FinishOperation rereads the installation status from the module.
                    // CommandStatus is therefore set even when task.Result was not read.
                    FinishOperation(false);
                });
        }

        /// <summary>
        /// Shows the up-to-date label, parks the button in Wait, and schedules the restore after
        /// secondsBeforeVanish seconds.
        /// </summary>
        public void ShowUpToDateLabel(int secondsBeforeVanish)
        {
            OperationLabelText = Labels.UpToDate;
            // The current status is kept so that HideUpToDateLabel can bring back the previous
            // button after the delay. Example: Open becomes Wait (showing the label) and returns to Open after
            // secondsBeforeVanish seconds.
            var oldStatus = CommandStatus;
            CommandStatus = OperationStatusEnum.Wait;
            // The restore runs no matter what CommandStatus became during the delay. It writes
            // back the status captured here.
            TimeHelper.ExecuteWithDelay(() => { HideUpToDateLabel(oldStatus); },
                TimeSpan.FromSeconds(secondsBeforeVanish));
        }

        /// <summary>
        /// Implements the Caliburn.Micro handler. All work is synchronous, so a completed task is
        /// returned. Event types other than the two matched below are ignored.
        /// </summary>
        public Task HandleAsync(TORBEDOR.Wpf.Common.UI.Events.Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case GlobalStatusEvent globalStatusEvent:
                    GlobalStatusEventCalled(globalStatusEvent);
                    break;
                case InstallProgressEvent installProgressEvent:
                    ShowProgress(installProgressEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Requests the msi files of the given version with the shared cancellation token. The
        /// version may be null when no release was selected, and it is passed on unchanged.
        /// </summary>
        private async Task<List<FileInfo>> DownloadFiles(Version version)
        {
            var installationProgressHandler = new InstallationProgressHandler(EventAggregator,
                LauncherModule, InstallationStatus.Product,
                ProgressSender.ProductInstallation);
            return await installationProgressHandler
                .DownloadFilesAsync(version, "Download",
                    ProductDownloadFileTypeEnum.msi, "Products", CancellationTokenSource.Token);
        }

        /// <summary>
        /// CommandStatus is set to Progress before the ProductEvent is published, so the event
        /// carries Progress together with IsProcessing true.
        /// </summary>
        private void StartOperation(bool networkCheckEnabled)
        {
            CommandStatus = OperationStatusEnum.Progress;
            ProgressMessage = string.Empty;
            ProgressValue = 0;

            IsProcessing = true;
            IsIndeterminate = false;

            EventAggregator.PublishOnUIThreadAsync(new ProductEvent(IsProcessing, CommandStatus, InstallationStatus));

            // Only download and install pass true here. FinishOperation(true) is what clears
            // CheckIsLocked again.
            if (networkCheckEnabled)
            {
                NetworkCheck.Instance.CheckIsLocked = true;
            }

            // Clears an error shown by an earlier failed operation.
            ExceptionRaised.Invoke(string.Empty, false);

            // Any view model of this type receiving this Busy event disables its operations unless
            // its product is listed as an owner. The product doing the work therefore stays
            // enabled, as GlobalStatusEventCalled shows.
            EventAggregator.PublishOnUIThreadAsync(new GlobalStatusEvent(GlobalStatusEvent.GlobalStatusEventEnum.Busy,
                new[] { InstallationStatus.Product.Name }, GlobalStatusEvent.OwnerType.Product));
        }

        private void FinishOperation(bool networkCheckEnabled)
        {
            // Runs while IsProcessing is still true, so the ProductEvent it publishes carries
            // true. The ProductEvent at the end of this method carries false.
            CheckInstallationStatus();

            IsProcessing = false;
            ProgressMessage = string.Empty;
            ProgressValue = 0;
            IsIndeterminate = false;

            // Sets CommandStatus from the status just reread. For example, NotInstalled after a
            // failed install gives Install, and LatestVersionInstalled gives Open.
            var operationStatusEnum = SetOperationStatus(InstallationStatus.Status);

            // This view also receives this event. ShowProgress then sets IsProcessing to false
            // unless CommandStatus is Progress, and it resets the bar values to 0 and determinate.
            EventAggregator.PublishOnUIThreadAsync(new InstallProgressEvent(string.Empty, 0,
                InstallationStatus.Product, CommandStatus, false, ProgressSender.ProductInstallation));

            EventAggregator.PublishOnUIThreadAsync(new GlobalStatusEvent(GlobalStatusEvent.GlobalStatusEventEnum.Available,
                new[] { InstallationStatus.Product.Name },
                GlobalStatusEvent.OwnerType.Product));

            EventAggregator.PublishOnUIThreadAsync(new ProductEvent(false, operationStatusEnum, InstallationStatus));

            if (!networkCheckEnabled) return;

            NetworkCheck.Instance.CheckIsLocked = false;
            // CheckIsRunning is set to whether the launcher window is in the tray. The cast
            // requires WindowManager to be a LauncherWindowManager.
            NetworkCheck.Instance.CheckIsRunning = ((LauncherWindowManager)WindowManager).WindowIsInTray;
        }

        // ReSharper disable once AsyncVoidMethod - reason: data binding
        private async void DownloadAndInstall(bool isUpdate)
        {
            // Passing true locks NetworkCheck for the whole download and install.
            StartOperation(true);

            ProgressMessage = "Download";
            // The versions dialog resets SelectedReleaseVersion once this call returns, so the
            // configure step below uses the version read here.
            var selectedReleaseVersion = SelectedReleaseVersion;
            // The download task starts here, before the log line that follows.
            var downloadStatus = DownloadFiles(selectedReleaseVersion);
            LogExtension.ExtendedLogging("Start download files");
            // The continuation is an async lambda, so ContinueWith returns a Task<Task>. This
            // await ends when the lambda reaches its first incomplete await, not when installation
            // finishes.
            await downloadStatus
                .ContinueWith(async downloadTask =>
                {
                    // A LauncherServiceException is handled here. Any other fault, and a
                    // canceled download, count as a failed download below.
                    if (downloadTask.Status == TaskStatus.Faulted)
                    {
                        LogExtension.ExtendedLogging("Download failed: " + downloadTask.Exception?.InnerException?.Message);
                        // A LauncherServiceException gets the proxy or error dialog and finishes
                        // at once. The generic failure notification below is then not shown.
                        if (downloadTask.Exception?.InnerException is LauncherServiceException launcherServiceException)
                        {
                            ShowProxyServerDialog(launcherServiceException);
                            FinishOperation(true);
                            return;
                        }
                    }

                    // Canceled downloads, other faults, a null list and an empty list all take
                    // this branch. Each ends with the failure notification and
                    // FinishOperation(true).
                    if (downloadTask.Status != TaskStatus.RanToCompletion || downloadTask.Result == null || downloadTask.Result.Count <= 0)
                    {
                        LogExtension.ExtendedLogging("Download failed!");
                        EventAggregator.PublishOnUIThreadAsync(new NotificationEvent(
                            Notifications.Titles.ErrorOccurred,
                            string.Format(Notifications.Messages.InstallationFailed, InstallationStatus.Product.Name),
                            NotifyIconEnum.Error, true));
                        ExceptionRaised.Invoke(Labels.DownloadErrorItemLabel, true);
                        FinishOperation(true);
                        return;
                    }

                    // Resets the bar so that the installation progress starts from 0.
                    ProgressValue = 0;
                    LogExtension.ExtendedLogging("Download finished");

                    // downloadStatus and downloadTask are the same task, which has already run to
                    // completion here, so reading Result does not throw. The message is chosen
                    // from isUpdate.
                    await InstallProduct(downloadStatus.Result, isUpdate ? "Update" : "Install")
                        .ContinueWith(installTask =>
                        {
                            LogExtension.ExtendedLogging("Start installation");
                            if (downloadTask.Status == TaskStatus.Faulted)
                            {
                                if (downloadTask.Exception?.InnerException is LauncherServiceException
                                    launcherServiceException)
                                {
                                    ShowProxyServerDialog(launcherServiceException);
                                    FinishOperation(true);
                                    return;
                                }
                            }

                            // ProgressBarMode true turns the bar indeterminate through
                            // ShowProgress. The Progress status keeps IsProcessing true while the
                            // product is configured.
                            EventAggregator.PublishOnUIThreadAsync(new InstallProgressEvent("Configure", 0,
                                InstallationStatus.Product, OperationStatusEnum.Progress, true,
                                ProgressSender.ProductInstallation));
                            // The temp folder is removed before the install outcome is checked.
                            // This happens after success, failure and cancellation alike.
                            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath(), true);
                            LogExtension.ExtendedLogging("Delete temp files");

                            // When the install was canceled or faulted, the steps below that
                            // configure, activate the licence and read installTask.Result are all
                            // skipped.
                            if (installTask.IsCanceled || installTask.IsFaulted)
                            {
                                if (installTask.IsFaulted)
                                {
                                    LogHelper.LogError($"Installation of {InstallationStatus.Product.Name} failed. {installTask.Exception?.InnerException?.Message}");
                                }
                                else
                                {
                                    LogExtension.ExtendedLogging("Installation canceled");
                                }

                                FinishOperation(true);
                                return;
                            }

                            // Checks that the runtime package version required by the update data
                            // service is installed, and installs it when it is missing. Only
                            // RepoServiceException is caught here.
                            try
                            {
                                var updateDataService = new UpdateDataService();
                                var vcRedistPackageVersion = updateDataService.RequiredVcRedistributablePackageVersion;
                                var vcRedistPackageService =
                                    new VisualCPlusPlusRedistributablePackageService(updateDataService,
                                        vcRedistPackageVersion);

                                if (!vcRedistPackageService.IsVcRedistInstalled())
                                {
                                    vcRedistPackageService.DownloadAndInstallVcRedistributablePackage();
                                }
                            }
                            catch (RepoServiceException)
                            {
                                // Without the update server the runtime package step is skipped;
                                // the status bar says so and the product is still configured.
                                LauncherStatusService.Instance.AddStatus(Definitions.LauncherStatusDefinitions.UpdateServerNotAvailable);
                                EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
                            }

                            // Picks the selected version, or else the newest release by Version.
                            // For example, releases 1.2 and 2.0 with nothing selected give 2.0,
                            // and a product without releases gives null.
                            var version = selectedReleaseVersion ??
                                          InstallationStatus.Product.Releases
                                              .OrderByDescending(x => x.Version).FirstOrDefault()?.Version;
                            LogExtension.ExtendedLogging(
                                $"Configure {InstallationStatus.Product.Name} in version {version}");
                            // ConfigureProduct logs a failure as a warning and does not throw, so
                            // licence activation and the status update still run.
                            ConfigureProduct(version);

                            // Updates keep the existing licence. Only a fresh install activates
                            // it.
                            if (!isUpdate)
                            {
                                LogExtension.ExtendedLogging("Activate license for " +
                                                             InstallationStatus.Product.Name);
                                LauncherModule.Activate(LicenseService);
                            }

                            // Reading Result is safe here because the canceled and faulted cases
                            // returned above.
                            InstallationStatus = installTask.Result;

                            LogExtension.ExtendedLogging("Finished installation of " +
                                                         InstallationStatus.Product.Name);

                            FinishOperation(true);
                        });
                });
        }

        private void ConnectionStatusChanged(bool connectionValid)
        {
            // Restoring the connection only re-enables the commands. An operation that was
            // canceled is not restarted.
            OperationEnabled = connectionValid;

            if (connectionValid) return;

            // Cancels the tokens handed to running tasks; the next operation gets a new source.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // Discards files that the canceled download may have left behind.
            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath(), true);

            // Returns the view to its idle state at once instead of waiting for the canceled tasks
            // to report.
            if (IsProcessing) FinishOperation(true);
        }

        /// <summary>
        /// Public so callers outside this class can force a refresh. It queries the module with the
        /// current product, so InstallationStatus must already hold a product.
        /// </summary>
        public void CheckInstallationStatus()
        {
            if (LauncherModule != null)
            {
                InstallationStatus = LauncherModule.GetInstallationStatus(InstallationStatus.Product);
                var operationStatusEnum = SetOperationStatus(InstallationStatus.Status);

                EventAggregator.PublishOnUIThreadAsync(new ProductEvent(IsProcessing, operationStatusEnum,
                    InstallationStatus));
            }
            else
            {
                // Without a module the status counts as Unknown, which gives Wait. No ProductEvent
                // is published in that case.
                SetOperationStatus(InstallationStatusEnum.Unknown);
            }
        }

        /// <summary>
        /// The installation path is read again from the settings at this point, using the shared
        /// cancellation token.
        /// </summary>
        private async Task<InstallationStatus> InstallProduct(List<FileInfo> files, string message)
        {
            var installationProgressHandler = new InstallationProgressHandler(EventAggregator,
                LauncherModule, InstallationStatus.Product,
                ProgressSender.ProductInstallation);
            return await installationProgressHandler.InstallProductAsync(
                files, GetInstallationPath(), message, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Sets the label text to the wait label and brings back the status saved by
        /// ShowUpToDateLabel.
        /// </summary>
        private void HideUpToDateLabel(OperationStatusEnum oldStatus)
        {
            OperationLabelText = Labels.Wait;
            CommandStatus = oldStatus;
        }

        /// <summary>
        /// Runs the module's configuration in installer mode. Any exception is logged as a warning
        /// and swallowed, so the caller continues.
        /// </summary>
        private void ConfigureProduct(Version version)
        {
            try
            {
                LauncherModule.Configure(
                    version,
                    new ModuleParameterProviderUi(InstallationStatus, LicenseService),
                    ConfigurationModeEnum.Installer);
            }
            catch (Exception e)
            {
                LogHelper.LogWarning($"Configure {InstallationStatus.Product.Name} failed. {e.Message}");
            }
        }

        /// <summary>
        /// Reads the settings fresh on each call. An empty or null configured path falls back to
        /// the default directory.
        /// </summary>
        private string GetInstallationPath()
        {
            var configuration = new SettingsConfiguration();
            return !string.IsNullOrEmpty(configuration.InstallationPath)
                ? configuration.InstallationPath
                : Logic.Definitions.Directories.DefaultPaths.Ensemble;
        }

        /// <summary>
        /// The dialog has three answers. The first opens the environment details page in save-only
        /// mode, the second installs anyway, and cancel or any other result does nothing.
        /// </summary>
        private async Task ShowMissingEnvironmentDialog()
        {
            var result = await DialogHandler.ShowDialogWithMultipleResults(
                Definitions.Dialogs.Messages.MissingEnvironment, Definitions.Dialogs.Buttons.Yes.ToUpper(),
                Definitions.Dialogs.Buttons.No.ToUpper(), Definitions.Dialogs.Buttons.Cancel.ToUpper(), "");
            LogExtension.ExtendedLogging(
                "Show environment missing dialog: " + Definitions.Dialogs.Messages.MissingEnvironment);

            switch (result)
            {
                case DialogResultEnum.FirstAnswer:
                    LogExtension.ExtendedLogging(
                        "Confirmed missing environment dialog and create new environment");
                    var environmentDetailsControlViewModel =
                        new TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls.EnvironmentDetailsControlViewModel(
                            EventAggregator, ValidationService, DialogHandler, WindowManager,
                            new Logic.Configuration.EnvironmentConfiguration(), this, null)
                        {
                            VisibilityEditEnvironment = false,
                            VisibilitySaveEnvironment = true,
                            VisibilityDeleteEnvironment = false,
                            ViewName = ViewTitles.Environment,
                            NavigationEnabled = true
                        };
                    // The page event shows the new control, and the navigation event records this
                    // view model alongside it.
                    EventAggregator.PublishOnUIThreadAsync(new PageEvent(environmentDetailsControlViewModel,
                        true));
                    EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(environmentDetailsControlViewModel,
                        this));
                    break;
                case DialogResultEnum.SecondAnswer:
                    LogExtension.ExtendedLogging(
                        "Declined missing environment dialog and try install anyway");
                    // ProductInstall is async void, so this call is not awaited. Passing true
                    // skips the environment check so the dialog does not appear again.
                    ProductInstall(true);
                    break;
                // do nothing - cancel
            }
        }

        private bool EnvironmentMissing()
        {
            //Check for existing environments
            var environmentConfig = new EnvironmentConfiguration();
            var environmentData = environmentConfig.LoadEnvironmentsData();
            // Missing means no stored environment data at all, or data whose list is empty.
            return environmentData is null || environmentData.Environments.Count < 1;
        }

        /// <summary>
        /// Returns true when the caller must stop, either because the user declined or because a
        /// restart with admin rights was requested. It returns false when no elevation is needed.
        /// </summary>
        private async Task<bool> AdminRightsAreRequired(string installationPath, bool installProduct)
        {
            LogExtension.ExtendedLogging("Check for admin rights");

            var adminRightsCheck = new AdminRightsCheck();
            // Elevation is needed only for a non-admin user, and only when the path lies in
            // Program Files or the module demands admin rights.
            if (!adminRightsCheck.IsAdministrator() && adminRightsCheck.InstallDirectoryIsProgramFiles(installationPath)
                || !adminRightsCheck.IsAdministrator() && LauncherModule.AdministratorRightsRequired)
            {
                // Install with a module that demands admin rights gets the login service message.
                // Any other install gets the install message with a newline and the path.
                // Uninstall always gets the uninstall message. For example, a non-admin user
                // installing into Program Files with a module that does not demand admin rights
                // sees AdminRightsNeededForInstall.
                var dialogText = installProduct
                    ? LauncherModule.AdministratorRightsRequired
                        ? Definitions.Dialogs.Messages.AdminRightsNeededForLoginServiceInstallation
                        : string.Format(Definitions.Dialogs.Messages.AdminRightsNeededForInstall, Environment.NewLine, installationPath)
                    : Definitions.Dialogs.Messages.AdminRightsNeededForUninstall;

                LogExtension.ExtendedLogging($"Admin rights required: {dialogText}");

                if (!(bool)await DialogHandler.ShowDialogWithResult(dialogText, Definitions.Dialogs.Buttons.Yes, Definitions.Dialogs.Buttons.No, ""))
                {
                    return true;
                }

                LogExtension.ExtendedLogging("Confirmed admin dialog and restart launcher");

                // Returning true after the restart request keeps the caller from continuing in
                // this process.
                adminRightsCheck.RestartLauncherAsAdmin();
                //exit application here because if false it will be continue after dialog
                return true;
            }

            LogExtension.ExtendedLogging("Confirmed admin dialog and restart launcher");
            return false;
        }

        private OperationStatusEnum SetOperationStatus(
            InstallationStatusEnum installationStatusEnum)
        {
            // Every status maps to exactly one CommandStatus. Unknown and unlisted values both
            // give Wait, and InProgress gives Update.
            switch (installationStatusEnum)
            {
                case InstallationStatusEnum.NotInstalled:
                    CommandStatus = OperationStatusEnum.Install;
                    break;
                case InstallationStatusEnum.LatestVersionInstalled:
                    CommandStatus = OperationStatusEnum.Open;
                    break;
                // An InstalledButUpdateRecommended status shows the Update command, and a
                // LatestVersionInstalled status shows Open. The status names describe installation state and do not match the
                // button names one to one.
                case InstallationStatusEnum.InstalledButUpdateRecommended:
                    CommandStatus = OperationStatusEnum.Update;
                    break;
                case InstallationStatusEnum.Unknown:
                    CommandStatus = OperationStatusEnum.Wait;
                    break;
                case InstallationStatusEnum.InProgress:
                    CommandStatus = OperationStatusEnum.Update;
                    break;
                default:
                    CommandStatus = OperationStatusEnum.Wait;
                    break;
            }

            // CommandStatus is returned as well as stored, so callers can publish it in a
            // ProductEvent.
            return CommandStatus;
        }

        private void ShowProgress(InstallProgressEvent installProgressEvent)
        {
            // Ignores progress for other products and from other senders. The product names are
            // compared with string.Equals, which is ordinal and case-sensitive.
            if (!installProgressEvent.Product.Name.Equals(InstallationStatus.Product.Name)
                || installProgressEvent.Sender != ProgressSender.ProductInstallation) return;
            CommandStatus = installProgressEvent.OperationStatusEnum;
            // The view stays in its processing state only while the reported status is Progress.
            IsProcessing = installProgressEvent.OperationStatusEnum == OperationStatusEnum.Progress;
            ProgressValue = installProgressEvent.Progress;
            ProgressMessage = installProgressEvent.Message;
            // The ProgressBarMode flag of the event is copied into IsIndeterminate, which is true
            // for an indeterminate bar.
            IsIndeterminate = installProgressEvent.ProgressBarMode;
        }

        private void GlobalStatusEventCalled(GlobalStatusEvent globalStatusEvent)
        {
            // A Busy status disables operations, while any other status enables them.
            var selfUpdateRunning = globalStatusEvent.Status == GlobalStatusEvent.GlobalStatusEventEnum.Busy;
            if (globalStatusEvent.StatusOwnerType == GlobalStatusEvent.OwnerType.Product)
            {
                // For example, Busy with product owners A gives the view for A true and the view
                // for B false. Busy from a non-product owner gives false for every view.
                OperationEnabled = !selfUpdateRunning || globalStatusEvent.StatusOwners.Any(x =>
                    x.Equals(InstallationStatus.Product.Name));
            }
            else
            {
                OperationEnabled = !selfUpdateRunning;
            }
        }

        private void ShowProxyServerDialog(LauncherServiceException launcherServiceException)
        {
            LogHelper.LogError(launcherServiceException.Message);
            // A message containing either proxy authentication marker opens the proxy login
            // dialog. Every other message gets the standard installation failed notification.
            if (launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredId) ||
                launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredStatusCode))
            {
                LogExtension.ExtendedLogging("Proxy authentication required");

                var proxyServerLoginDialogViewModel =
                    new ProxyServerLoginDialogViewModel(LauncherServiceLocator);
                var specialDialogs = new LauncherDialogs();
                // The dialog is created on the UI thread because this method runs inside a task
                // continuation.
                Execute.OnUIThread(() => { specialDialogs.ShowProxyServerLoginDialog(proxyServerLoginDialogViewModel); });
            }
            else
            {
                EventAggregator.PublishOnUIThreadAsync(new NotificationEvent(
                    Notifications.Titles.ErrorOccurred,
                    string.Format(Notifications.Messages.InstallationFailed, InstallationStatus.Product.Name),
                    NotifyIconEnum.Error, true));
                ExceptionRaised.Invoke(Labels.DownloadErrorItemLabel, true);
            }
        }
        #endregion Private Methods
    }
}
