using System.Windows;

namespace TORBEDOR.Launcher.UI.Views {
    public partial class ShellView : Window {
        /// <summary>
        /// The launcher's main window: title bar, top bar, the page frame (ActiveItem), the status
        /// bar, the snackbar and the dialog host; named elements bind by Caliburn.Micro naming
        /// convention.
        /// </summary>
        public ShellView() {
            InitializeComponent();
        }
    }
}
