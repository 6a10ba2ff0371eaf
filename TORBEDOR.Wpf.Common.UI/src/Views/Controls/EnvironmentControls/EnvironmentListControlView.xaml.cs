using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls.EnvironmentControls
{
    /// <summary>
    /// The list of database environments with add and export.
    /// </summary>
    public partial class EnvironmentListControlView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentListControlView" /> class.
        /// </summary>
        public EnvironmentListControlView()
        {
            InitializeComponent();
        }
    }
}
