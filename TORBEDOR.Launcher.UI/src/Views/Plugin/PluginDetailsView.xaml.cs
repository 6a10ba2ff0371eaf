using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Plugin {
    public partial class PluginDetailsView : UserControl {
        /// <summary>
        /// The TextBlocks bind by name to view model properties; keep the names in step.
        /// </summary>
        public PluginDetailsView() {
            InitializeComponent();
        }
    }
}
