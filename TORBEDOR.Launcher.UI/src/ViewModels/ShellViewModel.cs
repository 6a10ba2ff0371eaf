/*
 * Main window view model. It builds a service locator holding the injected services, creates the
 * title bar and top bar, and opens the login page first. A LoginEvent triggers a login through
 * ILauncherService; on success the modules are initialized, a product list is created and page
 * events swap the login page for the list. A LauncherServiceException whose message carries the
 * proxy authentication markers opens a proxy login dialog; any other such exception shows a popup.
 * Network status changes and StatusBarEvent both update the status bar from the shared
 * LauncherStatusService.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls;
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels
{
    public class ShellViewModel : ShellViewModelBase, IHandle<Event>
    {
        private readonly ILauncherService _launcherService;
        private readonly LoginViewModel _loginViewModel;
        private readonly ILauncherServiceLocator _launcherServiceLocator;
        private bool _firstSnackBarAppearanceHidden;
        private bool _updateAvailable;
        private bool _statusLinkVisibility;
        private bool _statusVisibility;
        private string _statusMessage;
        private string _statusHyperlink;

        public ShellViewModel(IEventAggregator eventAggregator, ILauncherService launcherService, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, ILicenseService licenseService) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            _launcherService = launcherService;
            // The locator is created here and handed to every child view model this shell builds,
            // so they all share the same injected service instances.
            _launcherServiceLocator = new LauncherServiceLocator();
            _launcherServiceLocator.Register(eventAggregator);
            _launcherServiceLocator.Register(validationService);
            _launcherServiceLocator.Register(dialogHandler);
            _launcherServiceLocator.Register(windowManager);
            _launcherServiceLocator.Register(launcherService);
            _launcherServiceLocator.Register(licenseService);

            // The title bar gets the close and minimize callbacks. Close is forwarded through
            // ViewClosed, which TrayViewModel sets to its HideWindow.
            TitleBarViewModel = new TitleBarViewModel(eventAggregator, validationService, dialogHandler, windowManager, TitleBarCloseClicked, TitleBarMinimizedClicked);
            TopBarViewModel = new TopBarViewModel(_launcherServiceLocator);

            //LoginView is default page
            _loginViewModel = new LoginViewModel(_launcherServiceLocator, false, false);

            OpenView(_loginViewModel);
            // Suppresses the snackbar for the first connection report, which comes from the
            // initial network check rather than from a change.
            _firstSnackBarAppearanceHidden = false;

            OpenStatusLinkCommand = new RelayCommand(OpenStatusHyperlink);

            StatusVisibility = false;

            // The handler is attached before Start, so the first connection result is not missed.
            NetworkCheck.Instance.ConnectionStatusChanged += ConnectionStatusChanged;
            NetworkCheck.Instance.Start();

            // The UpdateInstalled startup argument produces a notification. TrayViewModel shows it
            // as a balloon tip only if NotificationService allows it.
            if (Environment.GetCommandLineArgs().Contains(StartUpArguments.UpdateInstalled))
            {
                EventAggregator.PublishOnUIThreadAsync(new NotificationEvent(Notifications.Titles.UpdateInstalledTitle, Notifications.Messages.UpdateInstalledMessage));
            }
        }

        public ICommand OpenStatusLinkCommand { get; set; }
        public TitleBarViewModel TitleBarViewModel { get; set; }
        /// <summary>
        /// Set by the owner of this shell; TrayViewModel assigns HideWindow, so closing from the
        /// title bar hides to the tray.
        /// </summary>
        public TitleBarCloseClicked ViewClosed { get; set; }
        public TopBarViewModel TopBarViewModel { get; set; }
        public bool StatusVisibility
        {
            get => _statusVisibility;
            set => Set(ref _statusVisibility, value);
        }
        public string StatusMessage
        {
            get => _statusMessage;
            set => Set(ref _statusMessage, value);
        }
        public string StatusHyperlink
        {
            get => _statusHyperlink;
            set => Set(ref _statusHyperlink, value);
        }
        public bool UpdateAvailable
        {
            get => _updateAvailable;
            set => Set(ref _updateAvailable, value);
        }
        public bool StatusLinkVisibility
        {
            get => _statusLinkVisibility;
            set => Set(ref _statusLinkVisibility, value);
        }

        /// <summary>
        /// LoginEvent, UpdateAvailableEvent and StatusBarEvent are handled; any other event type is
        /// ignored and a completed task is returned.
        /// </summary>
        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            switch (message)
            {
                case LoginEvent loginEvent: LoginStart(loginEvent); break;
                case UpdateAvailableEvent updateAvailableEvent:
                    UpdateAvailableEvent(updateAvailableEvent);
                    break;

                case StatusBarEvent statusBarEvent:
                    LauncherStatusChanged(statusBarEvent);
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Minimizes only when a main window exists; with none, the click does nothing.
        /// </summary>
        private void TitleBarMinimizedClicked(object parameter)
        {
            Window window = Application.Current.MainWindow;

            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        private void TitleBarCloseClicked(object parameter)
        {
            ViewClosed?.Invoke(parameter);
        }

        /// <summary>
        /// The InternetConnectionNotAvailable entry is added or removed in the shared status
        /// service before the bar is refreshed. The snackbar is skipped only for the first call.
        /// For example, an initial report of true shows nothing, and a later false shows the
        /// no-connection snackbar.
        /// </summary>
        private void ConnectionStatusChanged(bool connectionValid)
        {
            if (connectionValid)
            {
                LauncherStatusService.Instance.RemoveStatus(LauncherStatusDefinitions.InternetConnectionNotAvailable);
            }
            else
            {
                LauncherStatusService.Instance.AddStatus(LauncherStatusDefinitions.InternetConnectionNotAvailable);
            }

            LauncherStatusChanged();

            string message = connectionValid ? SnackBar.ReconnectedToTheInternet : SnackBar.NoInternetConnection;
            if (_firstSnackBarAppearanceHidden)
            {
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(message, SnackbarEvent.DefaultDurationSeconds));
            }
            else
            {
                _firstSnackBarAppearanceHidden = true;
            }
        }

        private void UpdateAvailableEvent(UpdateAvailableEvent updateAvailableEvent)
        {
            UpdateAvailable = updateAvailableEvent.UpdateAvailable;
        }

        /// <summary>
        /// A null service or a false Login result shows a popup. On success the order is:
        /// initialize modules, create the list, hand it to the top bar, add the list page, remove
        /// the login page, then navigate to the list.
        /// </summary>
        private void LoginStart(LoginEvent loginEvent)
        {
            try
            {
                if (_launcherService == null || !_launcherService.Login(loginEvent.Mail, loginEvent.Password))
                {
                    EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent("Login failed. Please check your credentials.", "", "OK"));
                }
                else
                {
                    _launcherService.InitializeModules();

                    var productListView = new ProductListViewModel(_launcherServiceLocator);
                    TopBarViewModel.ProductList = productListView;
                    EventAggregator.PublishOnUIThreadAsync(new PageEvent(productListView, true)); // add new page to frame
                    EventAggregator.PublishOnUIThreadAsync(new PageEvent(_loginViewModel, false)); //remove login page
                    EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(productListView, productListView));
                }
            }
            catch (LauncherServiceException launcherServiceException)
            {
                LogHelper.LogError(launcherServiceException.Message);

                // Proxy authentication is detected by searching the exception message for either
                // the id or the status code text. The dialog is shown through Execute.OnUIThread.
                if (launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredId) ||
                    launcherServiceException.Message.Contains(Logic.Definitions.Exceptions.ProxyAuthenticationRequiredStatusCode))
                {
                    var proxyServerLoginViewModel = new ProxyServerLoginDialogViewModel(_launcherServiceLocator);
                    var specialDialogs = new LauncherDialogs();
                    Execute.OnUIThread(() => { specialDialogs.ShowProxyServerLoginDialog(proxyServerLoginViewModel); });
                }
                else
                {
                    EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent(launcherServiceException.Message + " Please retry your login request.", "Login Failed", Definitions.Dialogs.Buttons.Continue));
                }
            }
        }

        /// <summary>
        /// The bar always reflects the status service's current status, whatever the event holds. A
        /// null status hides the bar; otherwise the message, the link flag and the link are copied
        /// before it is shown.
        /// </summary>
        private void LauncherStatusChanged(StatusBarEvent statusBarEvent = null)
        {
            var status = LauncherStatusService.Instance.GetCurrentStatus();

            if (status == null)
            {
                StatusVisibility = false;
                return;
            }

            StatusMessage = status.Message;
            StatusLinkVisibility = status.HasHyperlink;
            StatusHyperlink = status.Hyperlink;
            StatusVisibility = true;
        }

        /// <summary>
        /// The current status is read again when the link is clicked, and the link is opened only
        /// if that status has one.
        /// </summary>
        private void OpenStatusHyperlink(object parameter)
        {
            var status = LauncherStatusService.Instance.GetCurrentStatus();
            if (!status.HasHyperlink) return;

            System.Diagnostics.Process.Start(status.Hyperlink);
        }
    }
}
