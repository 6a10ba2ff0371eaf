using System.Windows.Controls;
using TORBEDOR.Launcher.UI.ViewModels.Core;

namespace TORBEDOR.Launcher.UI.Views.Core {
    public partial class LoginView : UserControl {
        /// <summary>
        /// LoadingBar and the buttons bind by Caliburn.Micro naming convention; keep the names
        /// matching the view model.
        /// </summary>
        public LoginView() {
            InitializeComponent();
            // A PasswordBox offers no bindable password, so it is passed to the view model here:
            // the remembered password when the view model arrives, each typed change after that.
            DataContextChanged += (sender, args) =>
            {
                if (DataContext is LoginViewModel loginViewModel)
                {
                    Password.Password = loginViewModel.Password ?? string.Empty;
                }
            };
            Password.PasswordChanged += (sender, args) =>
            {
                if (DataContext is LoginViewModel loginViewModel)
                {
                    loginViewModel.Password = Password.Password;
                }
            };
        }
    }
}
