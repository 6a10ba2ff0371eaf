using System.Windows.Controls;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;

namespace TORBEDOR.Launcher.UI.Views.Dialogs {
    public partial class ProxyServerLoginDialogView : UserControl {
        /// <summary>
        /// SignIn and Close bind by name; the boxes' names must match the view model.
        /// </summary>
        public ProxyServerLoginDialogView() {
            InitializeComponent();
            // A PasswordBox offers no bindable password, so each change is passed on here.
            Password.PasswordChanged += (sender, args) =>
            {
                if (DataContext is ProxyServerLoginDialogViewModel proxyServerLoginDialogViewModel)
                {
                    proxyServerLoginDialogViewModel.Password = Password.Password;
                }
            };
        }
    }
}
