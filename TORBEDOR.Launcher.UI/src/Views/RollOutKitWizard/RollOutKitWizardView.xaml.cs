using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.RollOutKitWizard {
    public partial class RollOutKitWizardView : UserControl {
        /// <summary>
        /// Shown by LauncherDialogs with the view model as DataContext, so it binds explicitly; the stepper moves the active step.
        /// </summary>
        public RollOutKitWizardView() {
            InitializeComponent();
        }
    }
}
