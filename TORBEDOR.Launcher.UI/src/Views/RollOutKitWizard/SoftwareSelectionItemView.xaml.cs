using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class SoftwareSelectionItemView : UserControl {
        /// <summary>
        /// One product of step 1 with its version and plug-ins.
        /// </summary>
        public SoftwareSelectionItemView() {
            InitializeComponent();
        }
    }
}
