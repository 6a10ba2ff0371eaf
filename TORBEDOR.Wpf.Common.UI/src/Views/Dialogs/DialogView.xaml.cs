using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Dialogs
{
    /// <summary>
    /// A message dialog with one button.
    /// </summary>
    public partial class DialogView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogView" /> class.
        /// </summary>
        public DialogView()
        {
            InitializeComponent();
        }
    }
}
