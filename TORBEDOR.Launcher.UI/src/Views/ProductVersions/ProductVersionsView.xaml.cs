using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.ProductVersions {
    public partial class ProductVersionsView : UserControl {
        /// <summary>
        /// Shown by LauncherDialogs with the view model as DataContext, so it binds explicitly.
        /// </summary>
        public ProductVersionsView() {
            InitializeComponent();
        }
    }
}
