using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class SoftwareSelectionView : UserControl {
        /// <summary>
        /// Wizard step 1: the products to put into the kit.
        /// </summary>
        public SoftwareSelectionView() {
            InitializeComponent();
        }
    }
}
