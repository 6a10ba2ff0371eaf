using System.Windows.Controls;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls
{
    /// <summary>
    /// The folder drop-down; choosing "Browse..." opens the folder dialog.
    /// </summary>
    public partial class FolderSelectorControlView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderSelectorControlView" /> class.
        /// </summary>
        public FolderSelectorControlView()
        {
            InitializeComponent();
        }

        private void FolderPathsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as FolderSelectorControlViewModel)?.SelectionChangedCommand.Execute(FolderPaths.SelectedItem);
        }
    }
}
