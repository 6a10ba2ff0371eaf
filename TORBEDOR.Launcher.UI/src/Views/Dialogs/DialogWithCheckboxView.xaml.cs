using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Dialogs {
    public partial class DialogWithCheckboxView : UserControl {
        /// <summary>
        /// Checkbox and both buttons bind by name, so a renamed element silently loses its
        /// binding.
        /// </summary>
        public DialogWithCheckboxView() {
            InitializeComponent();
        }
    }
}
