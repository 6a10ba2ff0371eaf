using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class DownloadView : UserControl {
        /// <summary>
        /// Wizard step 3: the downloads and the finished kit.
        /// </summary>
        public DownloadView() {
            InitializeComponent();
        }
    }
}
