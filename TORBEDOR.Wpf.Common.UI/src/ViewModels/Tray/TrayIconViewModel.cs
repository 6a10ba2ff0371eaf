using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Tray
{
    /// <summary>
    /// Base of the tray icon's view model: the tray icon image, the shell it shows and the exit command.
    /// </summary>
    public class TrayIconViewModel : ViewModelBase
    {
        private ImageSource _trayIcon;
        private ShellViewModelBase _shellViewModel;
        private ICommand _exitApplicationCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrayIconViewModel" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="validationService">The validation service.</param>
        /// <param name="dialogHandler">The dialog handler.</param>
        /// <param name="windowManager">The window manager.</param>
        /// <param name="trayIcon">The tray icon image; null keeps the one the view sets.</param>
        public TrayIconViewModel(IEventAggregator eventAggregator, IValidationService validationService,
            IDialogHandler dialogHandler, IWindowManager windowManager, ImageSource trayIcon)
            : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            TrayIcon = trayIcon;
        }

        /// <summary>Gets or sets the tray icon image.</summary>
        public ImageSource TrayIcon
        {
            get => _trayIcon;
            set => Set(ref _trayIcon, value);
        }

        /// <summary>Gets or sets the shell (main window) the tray shows and hides.</summary>
        public ShellViewModelBase ShellViewModel
        {
            get => _shellViewModel;
            set => Set(ref _shellViewModel, value);
        }

        /// <summary>Gets or sets the command that exits the application.</summary>
        public ICommand ExitApplicationCommand
        {
            get => _exitApplicationCommand;
            set => Set(ref _exitApplicationCommand, value);
        }
    }
}
