/*
 * Backs the launcher's top bar. It provides commands for update checks, the roll-out kit wizard,
 * settings, the account page, logout and exit, and tracks the current and previous page for the
 * back arrow. It subscribes to the event aggregator and reacts to NavigationEvent, LogoutEvent and
 * GlobalStatusEvent. Each navigation updates the header, bar visibility and back-arrow visibility
 * from the page being shown. The update and roll-out flags follow the network connection state;
 * roll-out is also set by the global status event, and whichever arrives last wins.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using TORBEDOR.Launcher.UI.ViewModels.Settings;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Security;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.Core
{
    public class TopBarViewModel : LauncherViewModelBase, Caliburn.Micro.IHandle<Event>
    {
        private bool _topBarIsVisible;
        private string _headerName;
        private ViewModelBase _currentView;
        private ViewModelBase _previousView;
        private bool _navigationArrowIsVisible;
        private bool _enableCheckForUpdates;
        private bool _enableRollOutKit;

        public TopBarViewModel(ILauncherServiceLocator launcherServiceLocator)
            :base(launcherServiceLocator)
        {
            // This subscription is what routes events to HandleAsync; the base Dispose removes it.
            EventAggregator.Subscribe(this);
            CheckForUpdatesCommand = new RelayCommand(CheckForUpdates);
            RollOutKitCommand = new RelayCommand(RollOutKit);
            SettingsCommand = new RelayCommand(Settings);
            AccountCommand = new RelayCommand(Account);
            LogoutCommand = new RelayCommand(Logout);
            ExitCommand = new RelayCommand(Exit);
            EnableCheckForUpdates = true;
            // The handler is attached before the current state is read, so later connection
            // changes keep updating both flags.
            NetworkCheck.Instance.ConnectionStatusChanged += ConnectionStatusChanged;
            var isValid = NetworkCheck.Instance.ConnectionIsValid;
            EnableCheckForUpdates = isValid;
            EnableRollOutKit = isValid;
        }

        public bool EnableCheckForUpdates
        {
            get => _enableCheckForUpdates;
            set => Set(ref _enableCheckForUpdates, value);
        }

        public bool EnableRollOutKit
        {
            get => _enableRollOutKit;
            set => Set(ref _enableRollOutKit, value);
        }

        public bool NavigationArrowIsVisible
        {
            get => _navigationArrowIsVisible;
            set => Set(ref _navigationArrowIsVisible, value);
        }

        /// <summary>
        /// This override uses its own field, which starts false, so the bar stays hidden until a
        /// navigation event sets it.
        /// </summary>
        public override bool TopBarIsVisible
        {
            get => _topBarIsVisible;
            set => Set(ref _topBarIsVisible, value);
        }

        public string HeaderName
        {
            get => _headerName;
            set => Set(ref _headerName, value);
        }

        public ICommand CheckForUpdatesCommand { get; set; }

        public ICommand RollOutKitCommand { get; set; }

        public ICommand SettingsCommand { get; set; }

        public ICommand AccountCommand { get; set; }

        public ICommand LogoutCommand { get; set; }

        public ICommand ExitCommand { get; set; }

        /// <summary>
        /// Serves as the back target for settings and for some pages; nothing in this class assigns
        /// it.
        /// </summary>
        public ProductListViewModel ProductList
        {
            get;
            set;
        }

        [STAThread]
        public void CheckForUpdates(object parameter)
        {
            LogExtension.ExtendedLogging("Check for updates");
            // Only publishes a ProductRefreshEvent; the refresh itself is up to whoever handles
            // that event.
            PublishOnUIThread(new ProductRefreshEvent());
        }

        public void RollOutKit(object parameter)
        {
            LogExtension.ExtendedLogging("Start roll out kit wizard");
            var rollOutKitWizard = new RollOutKitWizardViewModel(LauncherServiceLocator);
            var dialog = new LauncherDialogs();
            dialog.ShowRollOutKitWizard(rollOutKitWizard);
        }

        [STAThread]
        public void Settings(object parameter)
        {
            LogExtension.ExtendedLogging("Open settings");
            SettingsTabViewModel settingsTabViewModel =
                new SettingsTabViewModel(LauncherServiceLocator, SettingsTabEnum.GeneralSettings);

            PublishOnUIThread(new PageEvent(settingsTabViewModel));
            // Settings always names ProductList as the previous view, whichever page was open.
            PublishOnUIThread(new NavigationEvent(settingsTabViewModel, ProductList));
        }

        public void Account(object parameter)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://portal.vendor.example/#/profile"));
        }

        public void Logout(object parameter)
        {
            // A null LauncherService counts as a failed logout.
            if (LauncherService?.Logout() ?? false)
            {
                RemoveCredentials();
                TempFiles.DeleteTempFiles(TempFiles.GetTempFolderPath());
                TopBarIsVisible = false;
                // Passing true for logout keeps the new login page from signing in again
                // automatically.
                LoginViewModel loginViewModel = new LoginViewModel(LauncherServiceLocator, true);
                PublishOnUIThread(new PageEvent(loginViewModel));
                PublishOnUIThread(new SnackbarEvent("Logout was successfully"));
            }
            else
            {
                PublishOnUIThread(new SnackbarEvent("Logout aborted. Try again later."));
            }
        }

        public void Exit(object parameter)
        {
            LogExtension.ExtendedLogging("Shut down Launcher");
            TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath());
            Application.Current.Shutdown();
        }

        [STAThread]
        public void PreviousPage()
        {
            // Sends a PageEvent for the current view with false, then shows the previous view. The
            // NavigationEvent swaps the two, so a second back press returns to the page just left,
            // unless NavigationEventCalled redirects it.
            PublishOnUIThread(new PageEvent(_currentView, false));
            PublishOnUIThread(new PageEvent(_previousView));
            PublishOnUIThread(new NavigationEvent(_previousView, _currentView));
        }

        public void ConnectionStatusChanged(bool connectionValid)
        {
            EnableCheckForUpdates = connectionValid;
            EnableRollOutKit = connectionValid;
        }

        /// <summary>
        /// Other event types are ignored. The work runs synchronously and a completed task is
        /// returned.
        /// </summary>
        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case NavigationEvent navigationEvent:
                    NavigationEventCalled(navigationEvent);
                    break;
                case LogoutEvent logoutEvent:
                    // The event object is passed as the unused command parameter, so a published
                    // LogoutEvent runs the same logout as the button.
                    Logout(logoutEvent);
                    break;
                case GlobalStatusEvent globalStatusEvent:
                    GlobalStatusEventCalled(globalStatusEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        private void RemoveCredentials()
        {
            var launcherConfiguration = new LoginConfiguration()
            {
                Password = string.Empty,
                EmailIsRemembered = false
            };
        }

        private void NavigationEventCalled(NavigationEvent navigationEvent)
        {
            _currentView = navigationEvent.CurrentView;
            _previousView = navigationEvent.PreviousView;
            // The header text is the ViewName of the page navigated to.
            HeaderName = _currentView.ViewName;

            // Pages that are not LauncherViewModelBase get a visible bar. Launcher pages decide
            // for themselves; for example, LoginViewModel returns false.
            if (_currentView is LauncherViewModelBase launcherViewModelBase)
            {
                TopBarIsVisible = launcherViewModelBase.TopBarIsVisible;
            }
            else
            {
                TopBarIsVisible = true;
            }

            // Leaving the environment view or a page named ProductInteractionViewModel makes the
            // product list the back target, creating a new one when ProductList is null, instead
            // of returning to that page.
            if (navigationEvent.PreviousView.ViewName.Equals(ViewTitles.Environment)
                || navigationEvent.PreviousView.ViewName.Equals("ProductInteractionViewModel"))
            {
                _previousView = ProductList ?? new ProductListViewModel(LauncherServiceLocator);
            }
            else
            {
                _previousView = navigationEvent.PreviousView;
            }

            // The back arrow follows the shown page's NavigationEnabled; the login page reports
            // false.
            NavigationArrowIsVisible = _currentView.NavigationEnabled;
        }

        private void GlobalStatusEventCalled(GlobalStatusEvent globalStatusEvent)
        {
            // Any status other than Available disables the roll-out kit.
            EnableRollOutKit = globalStatusEvent.Status ==
                               GlobalStatusEvent.GlobalStatusEventEnum.Available;
        }
    }
}
