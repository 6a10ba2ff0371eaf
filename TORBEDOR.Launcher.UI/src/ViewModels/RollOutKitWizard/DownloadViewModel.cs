/*
 * Runs the last page of the rollout kit wizard. It downloads each queued product and plugin one
 * after another, fetches their license keys, builds a kit in the download folder with an MSI or
 * archive service, and then shows the finish or failure texts. The wizard sets DownloadItems,
 * Environment, InstallationFolderPath and DownloadFolder before it calls
 * StartDownloadAndCreateKitAsync. The cancel command sets a flag that is read after downloading
 * and licensing, so a cancel during that time stops kit creation. The finish and cancel commands
 * both clear the temp folders and close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Wpf.Common.UI.Commands;
using Caliburn.Micro;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class DownloadViewModel : LauncherViewModelBase
    {
        private bool _downloadGridVisibility;
        private string _finishButtonContent;
        private IRollOutKitService _rollOutKitService;
        /// <summary>
        /// Set only by CancelDownload and read once, after the license keys are fetched, to decide
        /// whether the kit is created.
        /// </summary>
        private bool _cancelled;
        private string _stepInstructions;
        private string _finishHeader;
        private bool _downloadSuccess;
        /// <summary>
        /// Set when a failed download reports a proxy authentication error; ShowFinish then keeps
        /// the proxy instruction instead of the general failure text.
        /// </summary>
        private bool _proxyAuthenticationFailed;

        public DownloadViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            DownloadItems = new List<DownloadItemViewModel>();
            CancelDownloadCommand = new RelayCommand(CancelDownload);
            FinishCommand = new RelayCommand(Finish);

            DownloadGridVisibility = true;
            // The default target is USERPROFILE\Downloads\RollOutKit; the wizard replaces it with
            // the chosen destination before the download starts.
            var userProfileFolder = System.Environment.GetEnvironmentVariable("USERPROFILE");
            DownloadFolder = Path.Combine(userProfileFolder, "Downloads", "RollOutKit");
            _cancelled = false;
            FinishButtonContent = RollOutKit.Content.Finish;
            StepInstructions = RollOutKit.Instructions.Finish;
            FinishHeader = RollOutKit.Header.Finish;
        }

        public ICommand CancelDownloadCommand { get; set; }

        public ICommand FinishCommand { get; set; }

        public string Header => RollOutKit.Header.Download;

        public string DownloadFolder { get; set; }

        /// <summary>
        /// Computed on every read, so it follows later changes to DownloadFolder; a destination of
        /// D:\Kits gives D:\Kits\temp.
        /// </summary>
        public string DownloadFolderTemp => Path.Combine(DownloadFolder, "temp");

        public string FinishHeader
        {
            get => _finishHeader;
            set => Set(ref _finishHeader, value);
        }

        public string StepInstructions
        {
            get => _stepInstructions;
            set => Set(ref _stepInstructions, value);
        }

        public bool DownloadGridVisibility
        {
            get => _downloadGridVisibility;
            set => Set(ref _downloadGridVisibility, value);
        }
        public string FinishButtonContent
        {
            get => _finishButtonContent;
            set => Set(ref _finishButtonContent, value);
        }

        public bool DownloadSuccess
        {
            get => _downloadSuccess;
            set => Set(ref _downloadSuccess, value);
        }

        public List<DownloadItemViewModel> DownloadItems { get; set; }

        public Wpf.Common.UI.Configuration.Data.EnvironmentData Environment { get; set; }

        public string InstallationFolderPath { get; set; }

        public async Task StartDownloadAndCreateKitAsync(ILauncherService launcherService, ProductDownloadFileTypeEnum selectedProductDownloadFileType)
        {
            // Both the shared temp directory and this kit's temp subfolder are removed before
            // downloading, so files from an earlier run don't end up in the new kit.
            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath());
            CleanupTemp();

            LogExtension.ExtendedLogging("Start download");

            // DownloadSuccess must be set before ShowFinish runs, because ShowFinish picks the
            // failure texts from it.
            DownloadSuccess = await StartDownload(selectedProductDownloadFileType);

            if (!DownloadSuccess)
            {
                // On failure every item is shown as failed with a stopped progress bar, not only
                // the one that failed.
                DownloadItems.ForEach(x =>
                {
                    x.IsIndeterminate = false;
                    x.ProgressValue = 0;
                    x.ProgressMessage = "Failed";
                });
                LogExtension.ExtendedLogging("Download failed");
                ShowFinish(true);
            }
            else
            {
                // License keys are fetched only after every download succeeded, and before the kit
                // service reads the items.
                GetLicenses(launcherService);
                if (!_cancelled)
                {
                    // Only msi and zip are handled here; any other value leaves _rollOutKitService
                    // null.
                    switch (selectedProductDownloadFileType)
                    {
                        case ProductDownloadFileTypeEnum.msi:
                            _rollOutKitService = new RollOutKitServiceMsi(InstallationFolderPath);
                            break;
                        case ProductDownloadFileTypeEnum.zip:
                            _rollOutKitService = new RollOutKitServiceArchive(InstallationFolderPath);
                            break;
                    }

                    // The service receives the download folder, the rollout kit item of each entry
                    // in download order, and the selected environment.
                    _rollOutKitService.Initialize(DownloadFolder, DownloadItems.Select(x => x.RollOutKitItem).ToList(), Environment);
                    // While the whole kit is built, every item shows the same indeterminate
                    // "Creating Kit" state.
                    foreach (var downloadItem in DownloadItems)
                    {
                        downloadItem.ProgressMessage = "Creating Kit";
                        downloadItem.ProgressValue = 0;
                        downloadItem.IsIndeterminate = true;
                    }
                    // If the kit cannot be created, the dialog closes without showing the finish
                    // grid. The continuation can run on a pool thread, so the close command is
                    // marshalled to the UI thread.
                    await _rollOutKitService.Create().ContinueWith(t =>
                    {
                        if (t.Result)
                        {
                            ShowFinish(true);
                        }
                        else
                        {
                            Execute.OnUIThread(() => DialogHost.CloseDialogCommand.Execute(null, null));
                        }
                    });

                }
            }
        }

        /// <summary>
        /// Downloads the items one at a time, awaiting each before starting the next, and stops at
        /// the first failure. It returns true only when every item finished without fault, and true
        /// when there are no items. An item whose product is neither a Product nor a Plugin gets no
        /// task and counts as a failure. With three items where the second faults, the third never
        /// starts and the result is false.
        /// </summary>
        public async Task<bool> StartDownload(ProductDownloadFileTypeEnum selectedProductDownloadFileType)
        {
            var downloadQueue = new Queue<DownloadItemViewModel>();

            foreach (var downloadItem in DownloadItems)
            {
                downloadQueue.Enqueue(downloadItem);
            }

            var success = true;
            foreach (var downloadItem in DownloadItems)
            {
                if (downloadQueue.Count > 0)
                {
                    var item = downloadQueue.Dequeue();

                    Task downloadTask = null;
                    // A product uses the download type chosen in the wizard, while a plugin is
                    // always downloaded as zip.
                    if (item.RollOutKitItem.Product is License.Api.Data.Product)
                    {
                        downloadTask = item.DownloadItem(selectedProductDownloadFileType);
                    }
                    else if (item.RollOutKitItem.Product is License.Api.Data.Plugin)
                    {
                        downloadTask = item.DownloadItem(ProductDownloadFileTypeEnum.zip);
                    }

                    success = downloadTask != null;
                    if (success)
                    {
                        // The continuation turns a faulted task into false instead of rethrowing
                        // it. Only IsFaulted is checked, so a task that ends cancelled counts as
                        // success here.
                        success = await downloadTask.ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                if (downloadTask.Exception?.InnerException is LauncherServiceException exception)
                                {
                                    // A proxy error is recognized when either its id or its status
                                    // code appears in the exception message.
                                    if (exception.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredId) || exception.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredStatusCode))
                                    {
                                        _proxyAuthenticationFailed = true;
                                        StepInstructions = RollOutKit.Instructions.ProxyAuthenticationRequired;
                                    }

                                }
                                return false;
                            }

                            return true;
                        });
                    }

                    // The item is marked finished whether or not its download succeeded; on
                    // failure, StartDownloadAndCreateKitAsync overwrites this with "Failed".
                    item.ProgressMessage = "Finished";

                    if (downloadQueue.Count == 0 || !success)
                    {
                        break;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Runs synchronously on the calling thread, with one lookup per item by its LicenseId.
        /// </summary>
        public void GetLicenses(ILauncherService launcherService)
        {
            LogExtension.ExtendedLogging("Get licenses");
            foreach (var downloadItem in DownloadItems)
            {
                downloadItem.LicenseKey = launcherService.GetLicenseKeyById(downloadItem.LicenseId);
            }
        }

        /// <summary>
        /// The grid flag is the inverse of the argument. The failure texts are applied only when
        /// DownloadSuccess is false, so the ready texts set in the constructor stay on success; a
        /// proxy authentication failure keeps the instruction the download set.
        /// </summary>
        public void ShowFinish(bool showFinishGrid)
        {
            DownloadGridVisibility = !showFinishGrid;
            if (!DownloadSuccess)
            {
                FinishButtonContent = RollOutKit.Content.Close;
                FinishHeader = RollOutKit.Header.DownloadFailed;
                if (!_proxyAuthenticationFailed)
                {
                    StepInstructions = RollOutKit.Instructions.Failed;
                }
            }
            LogExtension.ExtendedLogging("Download finished");
        }

        /// <summary>
        /// Sets the flag first so that a running StartDownloadAndCreateKitAsync skips kit creation.
        /// It then asks each item to cancel, stops and cleans up the kit service if one was
        /// created, and closes the dialog.
        /// </summary>
        private void CancelDownload(object parameter)
        {
            _cancelled = true;
            LogExtension.ExtendedLogging("Cancel download");

            foreach (var downloadItem in DownloadItems)
            {
                downloadItem.CancelDownload();
            }

            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath());
            _rollOutKitService?.Cancel();
            _rollOutKitService?.Cleanup(DownloadFolderTemp);
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        /// <summary>
        /// Clears the temp folders and closes the dialog. Only after a successful download, and
        /// only if the folder exists, is the download folder passed to Process.Start so the shell
        /// opens it.
        /// </summary>
        private void Finish(object parameter)
        {
            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath());
            _rollOutKitService?.Cleanup(DownloadFolderTemp);

            DialogHost.CloseDialogCommand.Execute(null, null);

            if (DownloadSuccess && Directory.Exists(DownloadFolder))
            {
                Process.Start(DownloadFolder);
            }
        }

        /// <summary>
        /// Deletes the kit's temp subfolder with its contents; a missing folder is skipped.
        /// </summary>
        private void CleanupTemp()
        {
            LogExtension.ExtendedLogging("Clean up temp files");
            if (Directory.Exists(DownloadFolderTemp))
            {
                Directory.Delete(DownloadFolderTemp, true);
            }
        }
    }
}
