/*
 * WPF user control with no code-behind logic; its XAML defines the content.
 */
using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.ProductList {
    public partial class InstallableItemView : UserControl {
        public InstallableItemView() {
            InitializeComponent();
        }
    }
}
