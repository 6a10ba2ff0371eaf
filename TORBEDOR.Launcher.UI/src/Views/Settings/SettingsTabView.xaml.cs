using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Settings {
    public partial class SettingsTabView : UserControl {
        /// <summary>
        /// The settings page: tab buttons and the open settings view (ActiveItem).
        /// </summary>
        public SettingsTabView() {
            InitializeComponent();
        }
    }
}
