/*
 * Backs a custom title bar with minimize and close buttons. Each command passes its command
 * parameter to a delegate supplied at construction, so the owning window decides what closing or
 * minimizing does. Both buttons start visible and can be hidden through their visibility flags.
 */
using System.Windows.Input;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class TitleBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction; the commands call these delegates on every click.
        /// </summary>
        private readonly TitleBarCloseClicked titleBarCloseClicked;
        private readonly TitleBarMinimizedClicked titleBarMinimizedClicked;

        private bool minimizeButtonVisibility;

        private bool closeButtonVisibility;

        public TitleBarViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, TitleBarCloseClicked titleBarCloseClicked, TitleBarMinimizedClicked titleBarMinimizedClicked) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            this.titleBarCloseClicked = titleBarCloseClicked;
            this.titleBarMinimizedClicked = titleBarMinimizedClicked;

            MinimizeCommand = new RelayCommand<object>(MinimizeWindow);
            CloseCommand = new RelayCommand<object>(CloseWindow);

            // Both buttons stay visible until the owner clears these flags.
            CloseButtonVisibility = true;
            MinimizeButtonVisibility = true;
        }

        public ICommand MinimizeCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public bool MinimizeButtonVisibility
        {
            get => minimizeButtonVisibility;
            set => Set(ref minimizeButtonVisibility, value);
        }

        public bool CloseButtonVisibility
        {
            get => closeButtonVisibility;
            set => Set(ref closeButtonVisibility, value);
        }
        
        public void MinimizeWindow(object parameter)
        {
            // Passes the command parameter through unchanged; CloseWindow does the same for the
            // close delegate.
            titleBarMinimizedClicked(parameter);
        }

        public void CloseWindow(object parameter)
        {
            titleBarCloseClicked(parameter);
        }
    }
}
