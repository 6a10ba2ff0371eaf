using System.Windows;
using System.Windows.Input;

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

        /// <summary>
        /// The window has no system title bar (WindowStyle None): it moves when dragged with the left mouse button.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }
    }
}
