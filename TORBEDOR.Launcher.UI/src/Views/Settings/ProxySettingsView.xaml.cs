using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Settings {
    public partial class ProxySettingsView : UserControl {
        /// <summary>
        /// Proxy settings; the inputs bind by Caliburn.Micro naming convention.
        /// </summary>
        public ProxySettingsView() {
            InitializeComponent();
        }
    }
}
