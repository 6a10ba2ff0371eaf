using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Core {
    public partial class TopBarView : UserControl {
        /// <summary>
        /// Back arrow, page header and the menu; the menu items call the same-named view model methods by convention.
        /// </summary>
        public TopBarView() {
            InitializeComponent();
        }
    }
}
