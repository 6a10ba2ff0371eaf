using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Settings.Environments {
    public partial class EnvironmentsView : UserControl {
        /// <summary>
        /// The environments list (TORBEDOR.Wpf.Common.UI's EnvironmentListControlViewModel) by convention.
        /// </summary>
        public EnvironmentsView() {
            InitializeComponent();
        }
    }
}
