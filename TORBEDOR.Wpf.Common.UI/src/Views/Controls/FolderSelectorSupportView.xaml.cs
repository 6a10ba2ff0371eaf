using System.Windows;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls
{
    /// <summary>
    /// The topmost helper window that owns the folder dialog while the application sits in the tray.
    /// </summary>
    public partial class FolderSelectorSupportView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderSelectorSupportView" /> class.
        /// </summary>
        public FolderSelectorSupportView()
        {
            InitializeComponent();
        }
    }
}
