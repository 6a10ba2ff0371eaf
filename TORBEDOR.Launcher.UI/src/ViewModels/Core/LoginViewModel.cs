/*
 * Drives the login page. It loads the saved email and, when the email is remembered, the decrypted
 * password, and it validates both on every change. On login it publishes a LoginEvent with the
 * email and the password as a SecureString. When the page loads it first checks for a launcher
 * update; if one is found, the updater dialog opens and login setup is skipped. Auto-login happens
 * only when the email is remembered and the page was not opened by a logout or for an already
 * logged-in session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Definitions;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.UI.ViewModels.Settings;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Security;

namespace TORBEDOR.Launcher.UI.ViewModels.Core
{
    public class LoginViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// The top bar's logout path passes true here, so the page waits for a manual login instead
        /// of signing back in.
        /// </summary>
        private readonly bool _logout;
        private readonly bool _alreadyLoggedIn;
        private LoginConfiguration _launcherConfiguration;
        private string _emailAddress;
        private string _password;
        private bool _emailIsRemembered;
        private bool _loadingBarIsVisible;
        private bool _emailIsFocused;
        private bool _loginButton;
        private bool _inputEnabled;

        /// <summary>
        /// The EmailAddress and Password setters keep these in step; Login refuses to proceed
        /// unless both are true.
        /// </summary>
        protected bool EMailIsValid { get; set; }
        protected bool PasswordIsValid { get; set; }

        private CryptoHelper _cryptoHelper = new CryptoHelper();

        public LoginViewModel(ILauncherServiceLocator launcherServiceLocator, bool logout = false, bool alreadyLoggedIn = false) : base(launcherServiceLocator)
        {
            _launcherConfiguration = new LoginConfiguration();
            EmailIsFocused = string.IsNullOrWhiteSpace(EmailAddress);
            LoginButton = true;
            LoadingBarIsVisible = false;
            EMailIsValid = false;
            PasswordIsValid = false;
            EmailIsRemembered = false;
            InputEnabled = true;
            _logout = logout;
            _alreadyLoggedIn = alreadyLoggedIn;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // When an update is available, the updater dialog takes over and the saved credentials
            // are never loaded.
            if (StartUpdateIfAvailable())
            {
                return;
            }

            InitData();

            // Auto-login needs all three conditions: not a logout, email remembered, and not
            // already logged in. For example, a remembered email after logout leaves the form
            // filled but waits for the button. Login then still needs InitData to have set a valid
            // password, or it shows the enter-credentials popup.
            if (!(_logout || !_emailIsRemembered || _alreadyLoggedIn))
            {
                Login();
            }
        }

        public override bool NavigationEnabled => false;

        public override bool TopBarIsVisible => false;

        public string EmailAddress
        {
            get => this._emailAddress;
            set
            {
                Set(ref _emailAddress, value);

                // Validation runs on every assignment, including the one from InitData, so loaded
                // values are checked before any auto-login.
                EMailIsValid = ValidateString(value, Validations.PropertyKeys.EmailAddress);
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                Set(ref _password, value);

                PasswordIsValid = ValidateString(value, Validations.PropertyKeys.Password);
            }
        }

        public bool EmailIsRemembered
        {
            get => _emailIsRemembered;
            set => Set(ref _emailIsRemembered, value);
        }

        public bool LoadingBarIsVisible
        {
            get => _loadingBarIsVisible;
            set => Set(ref _loadingBarIsVisible, value);
        }

        public bool EmailIsFocused
        {
            get => _emailIsFocused;
            set => Set(ref _emailIsFocused, value);
        }

        public bool LoginButton
        {
            get => _loginButton;
            set => Set(ref _loginButton, value);
        }

        public bool InputEnabled
        {
            get => _inputEnabled;
            set => Set(ref _inputEnabled, value);
        }

        public void ForgotPassword()
        {
            System.Diagnostics.Process.Start("https://portal.vendor.example/#/forgotpassword");
        }

        public void SignUpForTrial()
        {
            System.Diagnostics.Process.Start("https://rpa.vendor.example/free-trial");
        }

        public void Login()
        {
            // Empty or invalid input publishes a popup asking for credentials instead of starting
            // the login task.
            if (EMailIsValid && PasswordIsValid)
            {
                AsyncLogin();
            }
            else
            {
                PublishOnCurrentThread(new PopupMessageEvent(Definitions.Dialogs.Messages.EnterCredentials, "", "OK"));
            }
        }

        public void ProxySettings()
        {
            ProxySettingsViewModel proxySettingsTab = new ProxySettingsViewModel(LauncherServiceLocator);

            // The NavigationEvent names this page as the previous view, so the top bar's back
            // arrow returns to login.
            PublishOnUIThread(new PageEvent(proxySettingsTab));
            PublishOnUIThread(new NavigationEvent(proxySettingsTab, this));
        }

        [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
        private async void AsyncLogin()
        {
            await Task.Run(() =>
            {
                LoadingBarIsVisible = true;
                InputEnabled = false;
                LoginButton = false;
                // The plain password is copied character by character into a SecureString, which
                // is what the LoginEvent carries.
                SecureString securePassword = new SecureString();
                foreach (char c in Password)
                {
                    securePassword.AppendChar(c);
                }

                // The configuration is rebuilt and the temp directory is cleared before the login
                // event is published.
                SaveConfigurationData();
                TempFiles.DeleteTempDirectory(TempFiles.GetTempFolderPath());
                PublishOnCurrentThread(new LoginEvent(EmailAddress, securePassword));
                // Inputs, the button and the loading bar are restored once the publish call
                // returns.
                InputEnabled = true;
                LoginButton = true;
                LoadingBarIsVisible = false;
            });
        }

        private bool ValidateString(string stringToValidate, string propertyKey)
        {
            ICollection<string> validationErrors;
            // Any key that contains the email key is checked as an email address; every other key
            // falls through to password validation.
            bool result = propertyKey.Contains(Validations.PropertyKeys.EmailAddress)
                ? ValidationService.ValidateEmailAddress(stringToValidate, out validationErrors)
                : ValidationService.ValidatePassword(stringToValidate, out validationErrors);
            // The errors are recorded under propertyKey only when result is false.
            IfInvalidAddToValidationErrors(result, propertyKey, validationErrors);

            return result;
        }

        private void InitData()
        {
            EmailAddress = _launcherConfiguration.EmailAddress;
            EmailIsRemembered = _launcherConfiguration.EmailIsRemembered;

            // Without a stored email there is nothing to remember, so the password is not loaded
            // either.
            if (string.IsNullOrWhiteSpace(EmailAddress)
            )
            {
                return;
            }

            // The stored password is encrypted. It is decrypted only when the remember flag is set
            // and a stored value exists.
            if (EmailIsRemembered && !string.IsNullOrWhiteSpace(_launcherConfiguration.Password))
            {
                Password = _cryptoHelper.Decrypt(_launcherConfiguration.Password);
            }
        }

        private void SaveConfigurationData()
        {
            // The password is kept, encrypted, only when the email is remembered; otherwise an
            // empty string replaces it.
            _launcherConfiguration = new LoginConfiguration
            {
                EmailAddress = EmailAddress,
                Password = EmailIsRemembered ? _cryptoHelper.Encrypt(Password) : string.Empty,
                EmailIsRemembered = EmailIsRemembered
            };
        }

        private bool StartUpdateIfAvailable()
        {
            try
            {
                var updateDataService = new UpdateDataService();
                // The latest version is written to the settings configuration only when the update
                // data service is initialized and reports a version.
                if (updateDataService.IsInitialized)
                {
                    if (updateDataService.LatestVersion != null)
                    {
                        new SettingsConfiguration().LatestVersion = updateDataService.LatestVersion.ToString();
                    }
                }

                // Reaching this point clears any earlier update-server-unavailable status and
                // refreshes the status bar.
                LauncherStatusService.Instance.RemoveStatus(LauncherStatusDefinitions
                    .UpdateServerNotAvailable);
                PublishOnUIThread(new StatusBarEvent());

                var repoService = new UpdateService(updateDataService);

                if (!repoService.IsUpdateAvailable(null))
                {
                    return false;
                }

                PublishOnUIThread(new NotificationEvent(
                    Notifications.Titles.UpdateService,
                    Notifications.Messages.AutoUpdateStarted));
                var launcherDialogs = new LauncherDialogs();
                // Returning true tells OnViewLoaded to stop here; the updater dialog handles the
                // rest.
                launcherDialogs.ShowUpdaterDialog(new UpdaterDialogViewModel(
                    LauncherServiceLocator,
                    repoService));

                return true;
            }
            catch (RepoServiceException)
            {
                // A RepoServiceException from any step marks the update server as unavailable. It
                // returns false so the login page still loads normally; other exceptions are not
                // caught here.
                LauncherStatusService.Instance.AddStatus(LauncherStatusDefinitions.UpdateServerNotAvailable);
                PublishOnUIThread(new StatusBarEvent());
                return false;
            }
        }
    }
}
