using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class DownloadItemView : UserControl {
        /// <summary>
        /// One download of step 3 with its progress.
        /// </summary>
        public DownloadItemView() {
            InitializeComponent();
        }
    }
}
