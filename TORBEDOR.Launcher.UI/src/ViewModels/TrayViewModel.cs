/*
 * Tray icon view model that owns the ShellViewModel and controls the main window's visibility. It
 * creates the shell, routes the shell's close to HideWindow, and shows the window at startup
 * unless the AutoStart argument is present. Showing and hiding flip WindowIsVisible and set the
 * network check's running flag and the window manager's tray flag. It handles WindowEvent,
 * UpdateAvailableEvent (which updates the tooltip) and NotificationEvent (shown as a balloon tip
 * when NotificationService allows). Exit deletes the temp directory before shutting down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.DllImport;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Services;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.ViewModels.Tray;
using Caliburn.Micro;
using Hardcodet.Wpf.TaskbarNotification;

namespace TORBEDOR.Launcher.UI.ViewModels
{
    public class TrayViewModel : TrayIconViewModel, IHandle<Event>
    {
        private bool _canShowWindow;
        private bool _canHideWindow;
        private bool _windowIsVisible;

        private bool _updateAvailable;
        private string _toolTipText;

        public TrayViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, ILauncherService launcherService, ILicenseService licenseService) : base(eventAggregator, validationService, dialogHandler, windowManager, null)
        {
            // The notification setting is read from SettingsConfiguration once, at construction.
            NotificationService.Show = new SettingsConfiguration().ShowNotifications;
            ToolTipText = Labels.ApplicationName;
            EventAggregator.Subscribe(this);
            // The field is written directly, so CanShowWindow and CanHideWindow stay at their
            // defaults until the property setter runs.
            _windowIsVisible = false;

            ShellViewModel = new ShellViewModel(eventAggregator, launcherService, validationService, dialogHandler, windowManager, licenseService);

            ShowWindowCommand = new RelayCommand(ShowWindow);
            HideWindowCommand = new RelayCommand(HideWindow);
            ExitApplicationCommand = new RelayCommand(ExitApplication);
            ((ShellViewModel)ShellViewModel).ViewClosed = HideWindow;

            // Without AutoStart the window is shown at once. With it the app stays in the tray,
            // and setting the property makes CanShowWindow true and CanHideWindow false.
            if (!Environment.GetCommandLineArgs().Contains(StartUpArguments.AutoStart))
            {
                ShowWindow(null);
            }
            else
            {
                WindowIsVisible = false;
            }
        }

        public ICommand ShowWindowCommand { get; set; }
        public ICommand HideWindowCommand { get; set; }

        public bool CanShowWindow
        {
            get => _canShowWindow;
            set => Set(ref _canShowWindow, value);
        }
        public bool CanHideWindow
        {
            get => _canHideWindow;
            set => Set(ref _canHideWindow, value);
        }
        /// <summary>
        /// The setter keeps CanHideWindow equal to the value and CanShowWindow its opposite before
        /// raising its own change. For example, setting true enables hide and disables show.
        /// </summary>
        public bool WindowIsVisible
        {
            get => _windowIsVisible;
            set
            {
                CanHideWindow = value;
                CanShowWindow = !value;
                Set(ref _windowIsVisible, value);
            }
        }
        public bool UpdateAvailable
        {
            get => _updateAvailable;
            set => Set(ref _updateAvailable, value);
        }
        public string ToolTipText
        {
            get => _toolTipText;
            set => Set(ref _toolTipText, value);
        }

        /// <summary>
        /// A WindowEvent with ShowWindow false is ignored; any other parameter, including null,
        /// proceeds. A hidden window is shown from the tray. A visible one is restored from
        /// minimized, falling back to a tray show when there is no main window.
        /// </summary>
        public void ShowWindow(object parameter)
        {
            if (parameter is WindowEvent windowEvent)
            {
                if (!windowEvent.ShowWindow) return;
            }

            if (!WindowIsVisible)
            {
                ShowShellViewFromTray();
            }
            else
            {
                if (ShowShellViewFromMinimize() == false) ShowShellViewFromTray();
            }
        }

        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case WindowEvent windowEvent:
                    ShowWindow(windowEvent);
                    break;

                case UpdateAvailableEvent updateAvailableEvent:
                    ShowUpdateAvailable(updateAvailableEvent);
                    break;

                // The when clause filters notifications through NotificationService.IsShown;
                // rejected ones match no case and are ignored.
                case NotificationEvent notificationEvent when NotificationService.IsShown(notificationEvent):
                    ShowNotification(notificationEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The temp directory is deleted before Shutdown is called.
        /// </summary>
        private void ExitApplication(object obj)
        {
            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath(), true);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Returns early when already hidden. Otherwise it closes the shell, stops the network
        /// check, marks the window as in the tray, and flips WindowIsVisible from true to false.
        /// </summary>
        private void HideWindow(object parameter)
        {
            if (!WindowIsVisible)
                return;

            ShellViewModel.TryCloseAsync();
            NetworkCheck.Instance.CheckIsRunning = false;
            ((LauncherWindowManager)WindowManager).WindowIsInTray = true;
            WindowIsVisible = !WindowIsVisible;
        }

        private void ShowShellViewFromTray()
        {
            WindowManager.ShowWindow(ShellViewModel);
            NetworkCheck.Instance.CheckIsRunning = true;
            ((LauncherWindowManager)WindowManager).WindowIsInTray = false;
            WindowIsVisible = !WindowIsVisible;
        }

        /// <summary>
        /// Returns false when there is no main window, so ShowWindow falls back to a tray show.
        /// Otherwise it restores the window to Normal and brings the process's main window to the
        /// foreground.
        /// </summary>
        private bool ShowShellViewFromMinimize()
        {
            Window window = Application.Current.MainWindow;

            if (window != null)
            {
                window.WindowState = WindowState.Normal;
                User32.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
                return true;
            }
            return false;
        }

        private void ShowNotification(NotificationEvent notificationEvent)
        {
            // Error, Warning and None map directly; any other icon value falls back to Info.
            var balloonIcon = notificationEvent.Icon switch
            {
                NotifyIconEnum.Error => BalloonIcon.Error,
                NotifyIconEnum.Warning => BalloonIcon.Warning,
                NotifyIconEnum.None => BalloonIcon.None,
                _ => BalloonIcon.Info
            };
            (GetView() as TaskbarIcon)?.ShowBalloonTip(notificationEvent.Title, notificationEvent.Message, balloonIcon);
        }

        private void ShowUpdateAvailable(UpdateAvailableEvent updateAvailableEvent)
        {
            UpdateAvailable = updateAvailableEvent.UpdateAvailable;

            // For example, with an update available the tooltip becomes the application name, " -
            // ", and the UpdateAvailable label with its first letter capitalized.
            ToolTipText = updateAvailableEvent.UpdateAvailable ? Labels.ApplicationName + " - " + Labels.UpdateAvailable.FirstLetterToCapital() : Labels.ApplicationName + " - " + Labels.NoUpdates.FirstLetterToCapital();
        }
    }
}
