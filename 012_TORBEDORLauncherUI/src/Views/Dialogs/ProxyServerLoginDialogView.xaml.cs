using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Dialogs {
    public partial class ProxyServerLoginDialogView : UserControl {
        /// <summary>
        /// SignIn and Close bind by name; the boxes' names must match the view model.
        /// </summary>
        public ProxyServerLoginDialogView() {
            InitializeComponent();
        }
    }
}
