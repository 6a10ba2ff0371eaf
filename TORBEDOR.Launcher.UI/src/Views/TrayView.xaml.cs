using TORBEDOR.Launcher.UI.Utils.Controls;

namespace TORBEDOR.Launcher.UI.Views {
    public partial class TrayView : TaskbarIconAddOn {
        /// <summary>
        /// The tray icon with its menu, bound to TrayViewModel by App.
        /// </summary>
        public TrayView() {
            InitializeComponent();
        }
    }
}
