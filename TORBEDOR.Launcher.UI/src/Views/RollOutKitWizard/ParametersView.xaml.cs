using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class ParametersView : UserControl {
        /// <summary>
        /// Wizard step 2: environment, kit type and folders.
        /// </summary>
        public ParametersView() {
            InitializeComponent();
        }
    }
}
