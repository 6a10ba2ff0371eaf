using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Core {
    public partial class ProductInteractionView : UserControl {
        /// <summary>
        /// The operation button of a product (install, open, update) with its progress, bound to the view model's command list and status.
        /// </summary>
        public ProductInteractionView() {
            InitializeComponent();
        }
    }
}
