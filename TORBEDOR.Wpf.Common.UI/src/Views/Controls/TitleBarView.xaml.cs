using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls
{
    /// <summary>
    /// The window's title bar with its minimize and close buttons.
    /// </summary>
    public partial class TitleBarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TitleBarView" /> class.
        /// </summary>
        public TitleBarView()
        {
            InitializeComponent();
        }
    }
}
