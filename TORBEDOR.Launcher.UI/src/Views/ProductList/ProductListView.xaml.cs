/*
 * WPF user control; InitializeComponent builds its content from the XAML markup.
 */
using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.ProductList {
    public partial class ProductListView : UserControl {
        public ProductListView() {
            InitializeComponent();
        }
    }
}
