using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Plugin {
    public partial class PluginItemView : UserControl {
        /// <summary>
        /// Named elements bind by convention to view model members of
        /// the same name.
        /// </summary>
        public PluginItemView() {
            InitializeComponent();
        }
    }
}
