/*
 * Runs a launcher self-update inside a dialog. The constructor starts the download at once, and
 * progress callbacks move the progress bar. On success the dialog stays open for at least five
 * seconds, then the update is installed with a restart and the application shuts down. On failure
 * an error message and a direct-download link are shown.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Wpf.Common.UI.Commands;

namespace TORBEDOR.Launcher.UI.ViewModels.Dialogs
{
    public class UpdaterDialogViewModel : LauncherViewModelBase
    {
        private readonly UpdateService _updateService;
        private byte _progressValue;
        private bool _isErrorVisible;

        public UpdaterDialogViewModel(ILauncherServiceLocator launcherServiceLocator, UpdateService updateService)
            : base(launcherServiceLocator)
        {
            LauncherDownloadLinkCommand = new RelayCommand(DownloadLauncherDirect);

            _updateService = updateService;
            // Update is async void, so the constructor returns while the download is still
            // running.
            Update();
        }

        public ICommand LauncherDownloadLinkCommand { get; set; }

        public string Title { get { return Definitions.Dialogs.Titles.Updater; } }

        public byte ProgressValue
        {
            get => _progressValue;
            set => Set(ref _progressValue, value);
        }

        public string ErrorMessage { get { return Definitions.Dialogs.Messages.LauncherDownloadFailed; } }

        public bool IsErrorVisible
        {
            get => _isErrorVisible;
            set => Set(ref _isErrorVisible, value);
        }

        private async void Update()
        {
            var start = DateTime.UtcNow;
            var result = await _updateService.DownloadUpdate(new ProgressStatus(PublishProgress));

            var passedTime = DateTime.UtcNow - start;
            // A null result means the download failed, and control falls through to show the
            // error.
            if (result != null)
            {
                // Keeps the dialog open for at least five seconds in total; a download taking 2 s
                // waits another 3 s.
                if (passedTime < TimeSpan.FromSeconds(5))
                {
                    await Task.Delay(TimeSpan.FromSeconds(5) - passedTime);
                }

                _updateService.RestartAndInstall();
                // The application shuts down right after RestartAndInstall is called.
                Application.Current.Shutdown();
                return;
            }

            IsErrorVisible = true;
        }

        private void DownloadLauncherDirect(object obj)
        {
            Process.Start("http://www.vendor.example/launcher");
        }

        private void PublishProgress(String message, byte progress, bool busyMode)
        {
            // Only the byte progress is used; the message and busy flag are ignored.
            ProgressValue = progress;
        }
    }
}
