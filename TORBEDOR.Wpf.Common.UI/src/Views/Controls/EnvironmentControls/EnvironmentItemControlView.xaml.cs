using System.Windows.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls.EnvironmentControls
{
    /// <summary>
    /// One row of the environment list.
    /// </summary>
    public partial class EnvironmentItemControlView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentItemControlView" /> class.
        /// </summary>
        public EnvironmentItemControlView()
        {
            InitializeComponent();
        }
    }
}
