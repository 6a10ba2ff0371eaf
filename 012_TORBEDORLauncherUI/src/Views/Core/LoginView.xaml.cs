using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Core {
    public partial class LoginView : UserControl {
        /// <summary>
        /// LoadingBar and the buttons bind by Caliburn.Micro naming convention; keep the names
        /// matching the view model.
        /// </summary>
        public LoginView() {
            InitializeComponent();
        }
    }
}
