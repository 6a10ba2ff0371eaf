using System.Windows;
using System.Windows.Controls;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;

namespace TORBEDOR.Wpf.Common.UI.Views.Controls.EnvironmentControls
{
    /// <summary>
    /// The form of one database environment. A PasswordBox cannot be bound, so its text is handed to the view
    /// model as it changes, and the view model's password is shown when the form opens.
    /// </summary>
    public partial class EnvironmentDetailsControlView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentDetailsControlView" /> class.
        /// </summary>
        public EnvironmentDetailsControlView()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                if (args.NewValue is EnvironmentDetailsControlViewModel viewModel)
                {
                    PasswordBox.Password = viewModel.Password ?? string.Empty;
                }
            };
        }

        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is EnvironmentDetailsControlViewModel viewModel && viewModel.Password != PasswordBox.Password)
            {
                viewModel.Password = PasswordBox.Password;
            }
        }
    }
}
