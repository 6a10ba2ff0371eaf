using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class SelectablePluginView : UserControl {
        /// <summary>
        /// One plug-in of a product in step 1.
        /// </summary>
        public SelectablePluginView() {
            InitializeComponent();
        }
    }
}
