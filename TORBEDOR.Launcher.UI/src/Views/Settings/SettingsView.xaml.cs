using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Settings {
    public partial class SettingsView : UserControl {
        /// <summary>
        /// General and developer settings; the inputs bind by Caliburn.Micro naming convention.
        /// </summary>
        public SettingsView() {
            InitializeComponent();
        }
    }
}
