/*
 * WPF user control whose elements InitializeComponent builds from its XAML markup.
 */
using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.ProductDetails {
    public partial class ProductDetailsView : UserControl {
        public ProductDetailsView() {
            InitializeComponent();
        }
    }
}
