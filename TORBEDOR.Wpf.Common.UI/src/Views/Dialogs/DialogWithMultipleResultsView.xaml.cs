using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Dialogs
{
    /// <summary>
    /// A question dialog with two answers and cancel.
    /// </summary>
    public partial class DialogWithMultipleResultsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogWithMultipleResultsView" /> class.
        /// </summary>
        public DialogWithMultipleResultsView()
        {
            InitializeComponent();
        }
    }
}
