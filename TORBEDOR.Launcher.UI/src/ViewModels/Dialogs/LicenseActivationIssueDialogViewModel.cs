/*
 * Backs the dialog shown when a licence activation has a problem. It displays an uppercased title
 * and a reason, and offers three commands: open a web portal in the browser, close the dialog, or
 * run the retry action and then close.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORBEDOR.Launcher.Logic;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Wpf.Common.UI.Commands;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Launcher.UI.ViewModels.Dialogs
{
    public class LicenseActivationIssueDialogViewModel : LauncherViewModelBase
    {
        private string _title;
        private string _descriptionReason;

        /// <summary>
        /// The retry action may be null, in which case Retry only closes the dialog.
        /// </summary>
        private System.Action _retryAction;

        public LicenseActivationIssueDialogViewModel(ILauncherServiceLocator launcherServiceLocator, 
            string title, string reason, System.Action retryAction) : base(launcherServiceLocator)
        {
            // The title must not be null, because ToUpper is called on it.
            Title = title.ToUpper();
            DescriptionReason = reason;
            _retryAction = retryAction;

            OpenPortalCommand = new RelayCommand(OpenPortal);
            CloseCommand = new RelayCommand(Close);
            RetryCommand = new RelayCommand(Retry);
        }

        public ICommand OpenPortalCommand { get; set; }
        public ICommand CloseCommand{ get; set; }
        public ICommand RetryCommand { get; set; }

        public string Title
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        public string DescriptionReason
        {
            get { return _descriptionReason; }
            set { Set(ref _descriptionReason, value); }
        }

        public void OpenPortal(object parameter)
        {
            Process.Start(new ProcessStartInfo("https://portal.vendor.example/"));
        }

        public void Close(object parameter)
        {
            // Executes the MaterialDesign close command with no parameter and no target, which
            // closes the open dialog without a result.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        public async void Retry (object parameter)
        {
            // The retry action runs on a thread-pool thread so the UI stays responsive. The dialog
            // closes only after the action has returned.
            await Task.Run(() =>
            {
                _retryAction?.Invoke();
            });

            DialogHost.CloseDialogCommand.Execute(null, null);
        }
    }
}
