using System.Windows;
using Caliburn.Micro;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.ViewModels;
using TORBEDOR.Launcher.UI.Views;
using TORBEDOR.License.Api.Cryptlex.Services;
using TORBEDOR.Logging;
using TORBEDOR.Logging.Serilog;
using TORBEDOR.Wpf.Common.UI.Validations;

namespace TORBEDOR.Launcher.UI
{
    /// <summary>
    /// The launcher program (AM.Launcher.exe): creates the services and the tray view model, whose
    /// constructor opens the shell window unless the command line holds -autostart.
    /// </summary>
    public partial class App : Application
    {
        private TrayViewModel _trayViewModel;
        private TrayView _trayView;

        /// <summary>
        /// Starts logging, builds the real services and shows the tray icon bound to TrayViewModel.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            LogHelper.Initialize(new LoggerWrapper());
            // Caliburn's UI-thread work (PublishOnUIThreadAsync, Execute.OnUIThread) runs on this dispatcher.
            PlatformProvider.Current = new XamlPlatformProvider();

            var licenseService = new CryptlexLicenseService();
            _trayViewModel = new TrayViewModel(new EventAggregator(), new ValidationService(), new LauncherDialogs(),
                new LauncherWindowManager(), new LauncherService(licenseService), licenseService);

            _trayView = new TrayView();
            ViewModelBinder.Bind(_trayViewModel, _trayView, null);
        }
    }
}
