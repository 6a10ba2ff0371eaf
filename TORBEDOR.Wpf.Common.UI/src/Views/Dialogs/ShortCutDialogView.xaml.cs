using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Dialogs
{
    /// <summary>
    /// The dialog that edits a shortcut preset.
    /// </summary>
    public partial class ShortCutDialogView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShortCutDialogView" /> class.
        /// </summary>
        public ShortCutDialogView()
        {
            InitializeComponent();
        }
    }
}
