using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Plugin {
    public partial class PluginItemView : UserControl {
        /// <summary>
        /// Button names such as ShowLicenseErrorDialog bind by convention to view model methods of
        /// the same name.
        /// </summary>
        public PluginItemView() {
            InitializeComponent();
        }
    }
}
