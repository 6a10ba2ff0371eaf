using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls
{
    /// <summary>
    /// The database connection test button and its progress and result.
    /// </summary>
    public partial class TestButtonControlView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestButtonControlView" /> class.
        /// </summary>
        public TestButtonControlView()
        {
            InitializeComponent();
        }
    }
}
