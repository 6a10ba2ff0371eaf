/*
 * WPF user control; its XAML markup supplies all content, and nothing is added here.
 */
using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Dialogs {
    public partial class UpdaterDialogView : UserControl {
        public UpdaterDialogView() {
            InitializeComponent();
        }
    }
}
