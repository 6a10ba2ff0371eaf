/*
 * WPF user control whose content comes from its XAML markup; the code-behind adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORBEDOR.Launcher.UI.Views.Dialogs
{
    public partial class LicenseActivationIssueDialogView : UserControl
    {
        public LicenseActivationIssueDialogView()
        {
            InitializeComponent();
        }
    }
}
