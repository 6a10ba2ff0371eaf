/*
 * Shows the launcher's MaterialDesign dialogs. The checkbox confirmation returns a result the
 * caller awaits; the other views are bound to a given view model and opened without waiting. Those
 * views all go through ShowDialog with the inherited DialogIdentifier, while the checkbox dialog
 * uses Dialogs.ShellViewDialogIdentifier. Failures in either path are logged rather than thrown.
 */
using TORBEDOR.Launcher.UI.Delegates;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.Dialogs;
using TORBEDOR.Launcher.UI.Views.Dialogs;
using TORBEDOR.Launcher.UI.Views.Plugin;
using TORBEDOR.Launcher.UI.Views.ProductVersions;
using TORBEDOR.Launcher.UI.Views.RollOutKitWizard;
using TORBEDOR.Wpf.Common.UI.Base;
using MaterialDesignThemes.Wpf;
using System;
using System.Threading.Tasks;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.Logic.Helper;

namespace TORBEDOR.Launcher.UI.Base
{
    public class LauncherDialogs : ShellViewDialogs
    {
        /// <summary>
        /// The checkbox state reaches the caller only through the checkboxChecked callback given to
        /// the view model; the returned bool is the button result.
        /// </summary>
        public async Task<bool> ShowDialogWithCheckbox(
            string title, string message, string rightButtonContent, 
            string leftButtonContent, string checkboxLabel, 
            DialogDelegates.CheckboxChecked checkboxChecked)
        {
            var dialogWithCheckboxView = new DialogWithCheckboxView
            {
                Title =
                {
                    Text = title
                },
                Message =
                {
                    Text = message
                },
                RightButton =
                {
                    Content = rightButtonContent
                },
                LeftButton =
                {
                    Content = leftButtonContent
                },
                DataContext =
                    new DialogWithCheckboxViewModel(checkboxLabel, checkboxChecked)
            };

            try
            {
                // DialogHost.Show resolves with the value the dialog closed with; the bool cast
                // throws if that value is null or not a bool, and the catch turns this into false.
                return (bool)await DialogHost.Show(dialogWithCheckboxView, Dialogs.ShellViewDialogIdentifier);
            }
            catch
            {
                // Logs "ShowDialogWithCheckbox failed." through the Logs.Error.SomethingFailed
                // format; the exception itself is not logged.
                TORBEDOR.Logging.LogHelper.LogError(string.Format(Logs.Error.SomethingFailed, nameof(ShowDialogWithCheckbox)));
                return false;
            }
        }

        public void ShowRollOutKitWizard(LauncherViewModelBase rollOutKitWizardViewModel)
        {
            var rollOutKitWizardView = new RollOutKitWizardView
            {
                DataContext = rollOutKitWizardViewModel
            };
            ShowDialog(rollOutKitWizardView);
        }

        public void ShowProductVersionsDialog(LauncherViewModelBase productVersionsDialogViewModel)
        {
            var productVersionsView = new ProductVersionsView
            {
                DataContext = productVersionsDialogViewModel
            };
            ShowDialog(productVersionsView);
        }

        public void ShowPluginDetailsDialog(LauncherViewModelBase pluginDetailsViewModel)
        {
            var pluginDetailsView = new PluginDetailsView
            {
                DataContext = pluginDetailsViewModel
            };
            ShowDialog(pluginDetailsView);
        }

        public void ShowLicenseActivationIssueDialog(LauncherViewModelBase licenseActivationIssueDialogViewModel)
        {
            var licenseActivationIssueDialogView = new LicenseActivationIssueDialogView
            {
                DataContext = licenseActivationIssueDialogViewModel
            };
            ShowDialog(licenseActivationIssueDialogView);
        }

        public void ShowProxyServerLoginDialog(LauncherViewModelBase proxyServerLoginDialogViewModel)
        {
            // ResetProxyUser runs before the view is created, so it happens even if the dialog
            // then fails to open.
            new ProxyHelper().ResetProxyUser();
            var proxyServerLoginDialogView = new ProxyServerLoginDialogView
            {
                DataContext = proxyServerLoginDialogViewModel
            };
            ShowDialog(proxyServerLoginDialogView);
        }

        public void ShowUpdaterDialog(LauncherViewModelBase updaterDialogViewModel)
        {
            var updaterDialogView = new UpdaterDialogView
            {
                DataContext = updaterDialogViewModel
            };
            ShowDialog(updaterDialogView);
        }

        /// <summary>
        /// As async void it returns to the caller once the dialog opens, and callers never see its
        /// result. Exceptions from DialogHost.Show are caught here and only their message is
        /// logged, since there is no task to carry them.
        /// </summary>
        private async void ShowDialog(object view)
        {
            try
            {
                await DialogHost.Show(view, DialogIdentifier);
            }
            catch (Exception e)
            {
                TORBEDOR.Logging.LogHelper.LogError(e.Message);
            }
        }
    }
}
