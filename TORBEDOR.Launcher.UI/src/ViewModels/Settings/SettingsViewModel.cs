/*
 * Backs the launcher's settings view. On construction it reads the stored settings and development
 * options, shows the app version and whether a launcher update is available, and builds the nested
 * proxy settings view model. Each bound property writes its change back as soon as it is set. The
 * beta and dev-channel toggles publish a ProductRefreshEvent, and this class also handles that
 * event itself: it shows its busy panel until any SnackbarEvent arrives. Launch at login adds or
 * removes a per-user Run registry entry on a pool thread and reports a failure with a popup.
 */
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Helpers;
using TORBEDOR.Wpf.Common.UI.Services;
using Caliburn.Micro;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;

namespace TORBEDOR.Launcher.UI.ViewModels.Settings
{
    /// <summary>
    /// Settings persist by creating a throwaway SettingsConfiguration or DevelopmentConfiguration
    /// with a single property set, so those setters must write to storage themselves.
    /// </summary>
    public class SettingsViewModel : LauncherViewModelBase,
        IHandle<Event>
    {
        #region Fields

        /// <summary>
        /// Kept for the view's lifetime. It is read during loading and by Update for the version
        /// text in the dialog, and LoadSettingsData may write LatestVersion into it.
        /// </summary>
        private readonly SettingsConfiguration _settingsConfiguration;
        /// <summary>
        /// Read only while loading. Later changes to the development options go through new
        /// instances in the setter methods below.
        /// </summary>
        private readonly DevelopmentConfiguration _developmentConfiguration;
        private string _appVersionNumber;
        private bool _launchAtLoginIsActive;
        private bool _showNotifications;
        private bool _betaUpdateEnabled;
        private bool _loggingEnabled;
        private bool _updateAvailableButtonVisibility;
        private bool _updateAvailableBusyVisibility;
        private string _installationFolderPath;

        private string _busyIndicatorText;
        private bool _visibilityBusyStackPanel;
        private bool _visibilityListStackPanel;
        private bool _devModeEnabled;
        private bool _devChannelEnabled;
        private bool _testRepoEnabled;
        private string _testRepoUrl;
        #endregion

        #region Properties

        /// <summary>
        /// Created in the constructor with the same service locator. Its own constructor loads the
        /// proxy values and hands a proxy to the license service before this view finishes loading.
        /// </summary>
        public ProxySettingsViewModel ProxySettingsViewModel { get; set; }

        public string AppVersionNumber
        {
            get => _appVersionNumber;
            set => Set(ref _appVersionNumber, value);
        }

        #endregion

        /// <summary>
        /// Opens a fixed licence document address through Process.Start, so the system's default
        /// handler for the address shows it.
        /// </summary>
        public void ThirdPartyLicense()
        {
            Process.Start("https://docs.contoso.example/RPA/en_US/TPL/RPA_TPL.htm");
        }
        public bool ShowNotifications
        {
            get => _showNotifications;
            set
            {
                // The notification service and configuration are updated before the field, so they
                // are written even when the value is unchanged. Set raises a change notification
                // only when the value differs.
                ShowNotificationsChanged(value);
                Set(ref _showNotifications, value);
            }
        }

        public bool LaunchAtLoginIsActive
        {
            get => _launchAtLoginIsActive;
            set
            {
                // There is no equality guard, so assigning the current value still writes or
                // removes the registry entry again.
                EditRegistryForAutoStart(value);
                Set(ref _launchAtLoginIsActive, value);
            }
        }

        public bool BetaUpdateEnabled
        {
            get => _betaUpdateEnabled;
            set
            {
                // The equality guard stops a repeated assignment from persisting again and
                // publishing another ProductRefreshEvent, which would start a second update check.
                if (BetaUpdateEnabled == value)
                    return;

                BetaUpdateEnabledChanged(value);
                Set(ref _betaUpdateEnabled, value);
            }
        }

        public bool LoggingEnabled
        {
            get => _loggingEnabled;
            set
            {
                // As with BetaUpdateEnabled, an unchanged value is not persisted a second time.
                if (LoggingEnabled == value)
                    return;

                LoggingEnabledChanged(value);
                Set(ref _loggingEnabled, value);
            }
        }

        public string BusyIndicatorText
        {
            get => _busyIndicatorText;
            set => Set(ref _busyIndicatorText, value);
        }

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

        public bool UpdateAvailableButtonVisibility
        {
            get => _updateAvailableButtonVisibility;
            set => Set(ref _updateAvailableButtonVisibility, value);
        }

        public bool UpdateAvailableBusyVisibility
        {
            get => _updateAvailableBusyVisibility;
            set => Set(ref _updateAvailableBusyVisibility, value);
        }

        public string InstallationFolderPath
        {
            get => _installationFolderPath;
            set
            {
                // Persisted on every assignment. The assignment in LoadSettingsData therefore
                // writes the stored path back unchanged.
                InstallationPathChanged(value);
                Set(ref _installationFolderPath, value);
            }
        }

        public bool DevModeEnabled
        {
            get => _devModeEnabled;
            // Has no side effect beyond notification. It only controls whether the development
            // options are shown.
            set { Set(ref _devModeEnabled, value); }
        }

        public bool DevChannelEnabled
        {
            get => _devChannelEnabled;
            set
            {
                // The guard stops a repeated assignment from publishing a second
                // ProductRefreshEvent and starting another update check.
                if (DevChannelEnabled == value) return;
                DevChannelEnabledChanged(value);
                Set(ref _devChannelEnabled, value);
            }
        }

        public bool TestRepoEnabled
        {
            get => _testRepoEnabled;
            set
            {
                // TestRepoEnabled and TestRepoUrl have no equality guard, so every assignment
                // persists through a new DevelopmentConfiguration.
                TestRepoEnabledChanged(value);
                Set(ref _testRepoEnabled, value);
            }
        }

        public string TestRepoUrl
        {
            get => _testRepoUrl;
            set
            {
                TestRepoUrlChanged(value);
                Set(ref _testRepoUrl, value);
            }
        }

        #region Setter Methods

        private void InstallationPathChanged(string changedFolder)
        {
            // Persisting relies only on the property setter; the object is not used after this.
            new SettingsConfiguration { InstallationPath = changedFolder };
        }

        private void ShowNotificationsChanged(bool show)
        {
            // The notification service's Show flag changes at once, before the value is persisted.
            NotificationService.Show = show;
            new SettingsConfiguration { ShowNotifications = show };
        }

        private void BetaUpdateEnabledChanged(bool enabled)
        {
            new SettingsConfiguration { BetaUpdateEnabled = enabled };
            // Both ProductListViewModel, which starts an update check, and this class's
            // HandleAsync, which shows the busy panel, receive this event.
            EventAggregator.PublishOnUIThreadAsync(new ProductRefreshEvent());
        }

        private void LoggingEnabledChanged(bool enabled)
        {
            new SettingsConfiguration { LoggingEnabled = enabled };
        }

        private void DevChannelEnabledChanged(bool enabled)
        {
            new DevelopmentConfiguration { UseDevChannelForProducts = enabled };
            // A dev-channel change follows the same refresh path as the beta toggle.
            EventAggregator.PublishOnUIThreadAsync(new ProductRefreshEvent());
        }

        private void TestRepoEnabledChanged(bool enabled)
        {
            new DevelopmentConfiguration { UseTestRepoForMainUpdates = enabled };
        }

        private void TestRepoUrlChanged(string value)
        {
            new DevelopmentConfiguration { TestRepoForMainUpdatesUrl = value };
        }
        #endregion

        #region IHandle implementations

        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            // ProductRefreshEvent shows the busy indicator for the update check that
            // ProductListViewModel starts. Its completion snackbar hides it again.
            switch (message)
            {
                case ProductRefreshEvent _:
                    ChangeViewState(true, Status.BusyUpdatingProducts);
                    break;
                // Any SnackbarEvent ends the busy state, whatever its message. That includes the
                // update-skipped snackbar that ProductListViewModel publishes.
                case SnackbarEvent _:
                    ChangeViewState(false);
                    break;
            }
            return Task.CompletedTask;
        }

        #endregion

        public override string ViewName => ViewTitles.SettingsView;

        public override bool NavigationEnabled => true;

        public SettingsViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            // Subscribing first means this instance receives refresh and snackbar events for as
            // long as it exists.
            EventAggregator.Subscribe(this);

            // Both configurations are created before LoadSettingsData, which reads from both of
            // them.
            _settingsConfiguration = new SettingsConfiguration();
            _developmentConfiguration = new DevelopmentConfiguration();
            // Created after the configurations and before LoadSettingsData runs.
            ProxySettingsViewModel = new ProxySettingsViewModel(launcherServiceLocator);

            LoadSettingsData();
            DisplayAppVersion();

            // Backing fields are set directly for the login flag here, and for the beta, logging
            // and dev options in LoadSettingsData. Going through the setters would rewrite the
            // registry or configuration and raise refresh events on every load.
            var currentAssembly = Assembly.GetEntryAssembly();
            if (currentAssembly != null)
            {
                // Checks for the same value name under the same Run key that
                // EditRegistryForAutoStart writes, so the checkbox starts in the state the
                // registry is in.
                _launchAtLoginIsActive = RegistryHelper.RegistryEntryExists(Registry.CurrentUser,
                    "Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", currentAssembly.GetName().Name);
                LogExtension.ExtendedLogging(string.Format(Logs.Info.LaunchAtLogin, _launchAtLoginIsActive));
            }

            // The spinner next to the update button reflects a launcher update that is already
            // running, for example when settings is opened again during an update.
            UpdateAvailableBusyVisibility = UpdateService.IsUpdating;
            // Shows the list panel, hides the busy panel and clears the busy text.
            ChangeViewState(false);
        }

        #region Actions

        /// <summary>
        /// Async void action. It swaps the update button for the spinner while the dialog is open.
        /// Choosing Not now restores both, while choosing Install leaves the spinner visible and
        /// hands over to the updater dialog.
        /// </summary>
        public async void Update()
        {
            UpdateAvailableButtonVisibility = false;
            UpdateAvailableBusyVisibility = true;

            // Created before the dialog so that this same instance is passed to the updater dialog
            // if the user chooses Install.
            var updateService = new UpdateService();

            var dialogHandler = new LauncherDialogs();
            var result =
                await dialogHandler.ShowDialogWithResult(
                    string.Format(Definitions.Dialogs.Messages.UpdateAvailable, _settingsConfiguration.LatestVersion), Definitions.Dialogs.Buttons.Install,
                    Definitions.Dialogs.Buttons.NotNow, Definitions.Dialogs.Titles.UpdateAvailable);

            if (!(bool)result)
            {
                UpdateAvailableButtonVisibility = true;
                UpdateAvailableBusyVisibility = false;
                return;
            }

            var specialDialogs = new LauncherDialogs();
            specialDialogs.ShowUpdaterDialog(new UpdaterDialogViewModel(LauncherServiceLocator, updateService));
        }

        #endregion

        #region Private and Protected Methods

        private void DisplayAppVersion()
        {
            Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out var appVersion);

            AppVersionNumber = $"Contoso RPA Launcher {appVersion}";
        }

        private void LoadSettingsData()
        {
            // ShowNotifications and InstallationFolderPath go through their setters, so loading
            // writes these values back to configuration and updates NotificationService.
            ShowNotifications = _settingsConfiguration.ShowNotifications;
            _betaUpdateEnabled = _settingsConfiguration.BetaUpdateEnabled;
            _loggingEnabled = _settingsConfiguration.LoggingEnabled;
            InstallationFolderPath = _settingsConfiguration.InstallationPath;

            try
            {
                // If constructing the service or checking for an update throws
                // RepoServiceException, the catch below runs and the button keeps its current
                // value, which is false on the first load.
                var updateService = new UpdateService();
                // With no stored latest version, the installed file version is saved, so
                // IsUpdateAvailable compares the version with itself and reports no update.
                if (string.IsNullOrWhiteSpace(_settingsConfiguration.LatestVersion))
                {
                    _settingsConfiguration.LatestVersion = updateService.GetCurrentFileVersion().ToString();
                }

                // The button is shown only when no launcher update is running and the stored
                // latest version is newer. For example, 2.0 installed with 2.1 stored shows it,
                // but not while IsUpdating is true.
                UpdateAvailableButtonVisibility = !UpdateService.IsUpdating && updateService.IsUpdateAvailable(_settingsConfiguration.LatestVersion);
            }
            catch (Logic.Exceptions.RepoServiceException)
            {
                // The StatusBarEvent tells the status bar to read the newly added status entry.
                LauncherStatusService.Instance.AddStatus(Definitions.LauncherStatusDefinitions.UpdateServerNotAvailable);
                EventAggregator.PublishOnUIThreadAsync(new StatusBarEvent());
            }

            // Dev options appear only when the development section exists in configuration;
            // otherwise their fields keep their defaults.
            DevModeEnabled = _developmentConfiguration.SectionExists;
            // Reads the property back, so the values below are loaded only when the section
            // exists.
            if (DevModeEnabled)
            {
                _devChannelEnabled = _developmentConfiguration.UseDevChannelForProducts;
                _testRepoEnabled = _developmentConfiguration.UseTestRepoForMainUpdates;
                _testRepoUrl = _developmentConfiguration.TestRepoForMainUpdatesUrl;
            }
        }

        /// <summary>
        /// The busy and list panels are always set to opposite states. The busy text defaults to
        /// empty when the view is not busy.
        /// </summary>
        private void ChangeViewState(bool isBusy, string busyText = "")
        {
            BusyIndicatorText = busyText;
            VisibilityBusyStackPanel = isBusy;
            VisibilityListStackPanel = !isBusy;
        }

        /// <summary>
        /// Async void called from a property setter: the checkbox flips immediately even if the
        /// registry write fails. The user is only told afterwards.
        /// </summary>
        private async void EditRegistryForAutoStart(bool toAutoStart)
        {
            try
            {
                var registryOperationSuccess = false;

                // The registry work runs off the UI thread. The success flag is assigned inside
                // the lambda and read only after the await has finished.
                await Task.Run(() =>
                {
                    var currentAssembly = Assembly.GetEntryAssembly();
                    if (currentAssembly != null)
                    {
                        string registryKeyName = currentAssembly.GetName().Name;
                        // Quoting the path keeps locations with spaces intact. The -autostart
                        // argument lets a start at login be told apart from a manual start.
                        string path = $"\"{currentAssembly.Location}\" {StartUpArguments.AutoStart}";

                        // The same Run key that the constructor checks.
                        const string appStartupPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Run\\";

                        // Writes or removes the entry depending on the requested state. The
                        // helper's return value becomes the flag checked below.
                        registryOperationSuccess = toAutoStart
                            ? RegistryHelper.WriteToRegistry(Registry.CurrentUser, appStartupPath, registryKeyName, path)
                            : RegistryHelper.RemoveFromRegistry(Registry.CurrentUser, appStartupPath, registryKeyName);
                        LogExtension.ExtendedLogging(string.Format(Logs.Info.RegistryOperationSuccess, registryOperationSuccess));
                    }
                });

                // This also fires when the entry assembly is null and nothing was attempted.
                if (registryOperationSuccess == false)
                {
                    string message = toAutoStart ? Definitions.Dialogs.Messages.StartupAddException : Definitions.Dialogs.Messages.StartupRemoveException;

                    // The popup has an empty title and an OK button.
                    EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent(message, "", "OK"));
                }
            }
            catch
            {
                // Reached for exceptions thrown inside Task.Run as well, because the await
                // rethrows them. Only the fixed message is logged, not the exception.
                string message = toAutoStart ? Definitions.Dialogs.Messages.StartupAddException : Definitions.Dialogs.Messages.StartupRemoveException;
                LogHelper.LogError(message);
                EventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent(message, "", "OK"));
            }
        }

        /// <summary>
        /// Appends "Logs" unless the last path segment already is "Logs", e.g. C:\Data becomes
        /// C:\Data\Logs, while C:\Data\Logs stays unchanged.
        /// </summary>
        private string AddLogFolderToPath(string path)
        {
            // Compares only the last path segment with "Logs". For example, D:\Out yields
            // D:\Out\Logs.
            var folderName = Path.GetFileName(path);
            if (folderName != null && folderName.Equals("Logs"))
            {
                return path;
            }

            return Path.Combine(path, "Logs");
        }

        #endregion
    }
}
