using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Dialogs
{
    /// <summary>
    /// A question dialog that closes with true or false.
    /// </summary>
    public partial class DialogResultView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogResultView" /> class.
        /// </summary>
        public DialogResultView()
        {
            InitializeComponent();
        }
    }
}
