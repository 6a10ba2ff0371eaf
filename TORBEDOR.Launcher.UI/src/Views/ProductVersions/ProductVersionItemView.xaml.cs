using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.ProductVersions {
    public partial class ProductVersionItemView : UserControl {
        /// <summary>
        /// One release row of the versions dialog.
        /// </summary>
        public ProductVersionItemView() {
            InitializeComponent();
        }
    }
}
