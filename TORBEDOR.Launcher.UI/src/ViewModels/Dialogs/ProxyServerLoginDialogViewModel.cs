/*
 * Backs the proxy login dialog. User and Password are each checked as non-blank when assigned, and
 * sign-in is enabled only when both pass. Signing in stores the credentials through ProxyHelper,
 * hands the web proxy and proxy credentials to the license service, and closes the dialog.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Security;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Launcher.UI.ViewModels.Dialogs
{
    public class ProxyServerLoginDialogViewModel : LauncherViewModelBase
    {
        private string _user;
        private string _password;
        private bool _userValid;
        private bool _passwordValid;
        private bool _signInIsEnabled;
        private CryptoHelper _cryptoHelper;

        public ProxyServerLoginDialogViewModel(ILauncherServiceLocator launcherServiceLocator)
            : base(launcherServiceLocator)
        {
            _cryptoHelper = new CryptoHelper();
            SignInCommand = new RelayCommand(SignIn);
        }

        public ICommand SignInCommand { get; set; }

        public bool SignInIsEnabled
        {
            get => _signInIsEnabled;
            set => Set(ref _signInIsEnabled, value);
        }

        public string User
        {
            get { return _user; }
            set
            {
                // Validity is computed from the incoming value before it is stored.
                // SignInIsEnabled uses the other field's last result, so setting the user first
                // leaves sign-in off until a valid password arrives.
                _userValid = ValidateUser(value);
                SignInIsEnabled = _userValid && _passwordValid;
                Set(ref _user, value);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _passwordValid = ValidatePassword(value);
                SignInIsEnabled = _userValid && _passwordValid;
                Set(ref _password, value);
            }
        }

        private bool ValidateUser(string user)
        {
            // An empty error list means valid; for example, "   " adds "User is required." and
            // returns false.
            ICollection<string> validationErrors = new List<string>();

            if (string.IsNullOrWhiteSpace(user))
            {
                validationErrors.Add("User is required.");
            }

            // Errors are recorded under the User key only when the list is not empty.
            IfInvalidAddToValidationErrors(validationErrors.Count == 0, Validations.PropertyKeys.User, validationErrors);
            return validationErrors.Count == 0;
        }

        private bool ValidatePassword(string password)
        {
            ICollection<string> validationErrors = new List<string>();

            if (string.IsNullOrWhiteSpace(password))
            {
                validationErrors.Add("Password is required.");
            }

            // Errors are recorded under the Password key only when the password is blank.
            IfInvalidAddToValidationErrors(validationErrors.Count == 0, Validations.PropertyKeys.Password, validationErrors);
            return validationErrors.Count == 0;
        }

        public void SignIn(object parameter)
        {
            ProxyHelper proxyHelper = new ProxyHelper();

            // The credentials are saved before the proxy and its credentials are read through
            // ProxyHelper for the license service.
            proxyHelper.SaveCredentials(User, Password);
            LicenseService.AddWebProxy(proxyHelper.GetWebProxyIfConfigured());
            LicenseService.AddWebProxyCredentials(proxyHelper.GetProxyCredentialsFromSettings());
            // Closes the hosting dialog through the MaterialDesign DialogHost close command.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
    }
}
