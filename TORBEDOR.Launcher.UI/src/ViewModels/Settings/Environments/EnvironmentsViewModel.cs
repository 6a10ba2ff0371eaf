/*
 * Backs the environments page of the settings tab, holding a copy of the EnvironmentsData loaded
 * from EnvironmentConfiguration. The list control calls back into this class through the delegates
 * set in the constructor. Adding or opening an environment builds a details view model and
 * publishes a PageEvent followed by a NavigationEvent, with the settings tab as the navigation
 * parent. Making an environment the default or deleting one reloads the stored data, changes it
 * through EnvironmentsHelper, saves it and reloads the list. Export copies the stored
 * configuration file into the user's Downloads folder.
 */
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;
using Caliburn.Micro;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using EnvironmentConfiguration = TORBEDOR.Launcher.Logic.Configuration.EnvironmentConfiguration;

namespace TORBEDOR.Launcher.UI.ViewModels.Settings.Environments
{
    public class EnvironmentsViewModel : LauncherViewModelBase
    {
        #region Fields

        private readonly SettingsTabViewModel _settingsTabViewModel;
        private EnvironmentListControlViewModel _environmentListControlViewModel;
        private EnvironmentsData _environmentsData;
        private EnvironmentDetailsControlViewModel _environmentDetailsControlViewModel;

        #endregion

        #region Ctor

        /// <summary>
        /// The constructor loads the data but does not fill the list; SettingsTabViewModel calls
        /// RefreshData before it activates this view, and that call fills it.
        /// </summary>
        public EnvironmentsViewModel(ILauncherServiceLocator launcherServiceLocator,
            SettingsTabViewModel settingsTabViewModel)
            : base(launcherServiceLocator)
        {
            var environmentConfiguration = new EnvironmentConfiguration();
            _environmentsData = environmentConfiguration.LoadEnvironmentsData();
            // Each button on the list control is wired to a method here.
            EnvironmentListControlViewModel = new EnvironmentListControlViewModel(EventAggregator,
                ValidationService,
                DialogHandler,
                WindowManager,
                null)
            {
                AddEnvironmentClicked = AddEnvironmentClicked,
                OpenEnvironmentClicked = OpenEnvironmentClicked,
                ChangeDefaultEnvironment = MakeEnvironmentDefault,
                DeleteChosenEnvironment = DeleteEnvironment,
                ExportConfigurationDelegate = ExportEnvironmentConfiguration
            };
            _settingsTabViewModel = settingsTabViewModel;
        }

        #endregion

        public override string ViewName => string.Empty;
        public override bool NavigationEnabled => false;

        /// <summary>
        /// Reads the data from storage again on every call, so changes saved elsewhere appear the
        /// next time the view is shown.
        /// </summary>
        public override void RefreshData()
        {
            var environmentConfiguration = new EnvironmentConfiguration();
            _environmentsData = environmentConfiguration.LoadEnvironmentsData();
            EnvironmentListControlViewModel.LoadEnvironments(_environmentsData);
        }


        #region Properties

        public EnvironmentListControlViewModel EnvironmentListControlViewModel
        {
            get => _environmentListControlViewModel;
            set => Set(ref _environmentListControlViewModel, value);
        }

        public ICommand ExportConfigurationCommand { get; set; }

        #endregion

        /// <summary>
        /// Add mode: the details view gets a null environment and shows only the Save action.
        /// </summary>
        public void AddEnvironmentClicked()
        {
            LogExtension.ExtendedLogging("Add new environment");
            var environmentConfiguration = new EnvironmentConfiguration();
            var environmentDetailsControlViewModel = new EnvironmentDetailsControlViewModel(EventAggregator,
                ValidationService,
                DialogHandler,
                WindowManager,
                environmentConfiguration,
                _settingsTabViewModel,
                null)
            {
                VisibilityEditEnvironment = false,
                VisibilitySaveEnvironment = true,
                VisibilityDeleteEnvironment = false,
                ViewName = ViewTitles.Environment,
                NavigationEnabled = true
            };

            // The page is published before the navigation event, and the settings tab is passed as
            // the parent.
            EventAggregator.PublishOnUIThreadAsync(new PageEvent(environmentDetailsControlViewModel, true));
            EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(environmentDetailsControlViewModel, _settingsTabViewModel));
        }

        /// <summary>
        /// Edit mode for an existing environment, looked up by exact, case-sensitive name. If no
        /// environment matches, the details view gets null but still shows only the Edit action.
        /// </summary>
        public void OpenEnvironmentClicked(string environment)
        {
            LogExtension.ExtendedLogging($"Open environment: {environment}");
            var chosenEnvironment = _environmentsData.Environments.FirstOrDefault(x => x.Name.Equals(environment));
            
            var environmentConfiguration = new EnvironmentConfiguration();
            _environmentDetailsControlViewModel = new EnvironmentDetailsControlViewModel(EventAggregator,
                ValidationService,
                DialogHandler,
                WindowManager,
                environmentConfiguration,
                _settingsTabViewModel,
                chosenEnvironment)
            {
                VisibilityEditEnvironment = true,
                VisibilitySaveEnvironment = false,
                VisibilityDeleteEnvironment = false,
                ViewName = ViewTitles.Environment,
                NavigationEnabled = true
            };

            EventAggregator.PublishOnUIThreadAsync(new PageEvent(_environmentDetailsControlViewModel, true));
            EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(_environmentDetailsControlViewModel, _settingsTabViewModel));
        }

        /// <summary>
        /// The stored data is reloaded rather than reusing _environmentsData, and the entry passed
        /// from the list is flagged Default before the helper applies it. The helper's result
        /// becomes the new cached copy, is saved, and is pushed to the list.
        /// </summary>
        private void MakeEnvironmentDefault(EnvironmentData environmentData)
        {
            LogExtension.ExtendedLogging($"Make environment to default environment {environmentData.Name}");
            var environmentConfiguration = new EnvironmentConfiguration();
            var environmentsData = environmentConfiguration.LoadEnvironmentsData();
            environmentData.Default = true;
            _environmentsData = EnvironmentsHelper.SetDefaultEnvironment(environmentsData, environmentData);
            environmentConfiguration.SaveEnvironmentsData(_environmentsData);
            EnvironmentListControlViewModel.LoadEnvironments(_environmentsData);
        }

        /// <summary>
        /// Being async void, the list's delegate returns as soon as the confirmation dialog opens;
        /// the remaining steps run once the user answers.
        /// </summary>
        private async void DeleteEnvironment(EnvironmentData environmentData)
        {
            LogExtension.ExtendedLogging($"Delete environment {environmentData.Name}");
            var dialogResult = await DialogHandler.ShowDialogWithResult(Definitions.Dialogs.Messages.DeleteEnvironment, "YES", "NO", "");
            // Only a true result deletes; the data is then reloaded, pruned, saved and shown again
            // in the same order as for the default change.
            if ((bool)dialogResult)
            {
                var environmentConfiguration = new EnvironmentConfiguration();
                var environmentsData = environmentConfiguration.LoadEnvironmentsData();
                _environmentsData =
                    EnvironmentsHelper.DeleteEnvironment(environmentsData, environmentData);
                environmentConfiguration.SaveEnvironmentsData(_environmentsData);
                EnvironmentListControlViewModel.LoadEnvironments(_environmentsData);
                LogExtension.ExtendedLogging("Environment deleted");
            }
        }

        private async void ExportEnvironmentConfiguration()
        {
            LogExtension.ExtendedLogging("Export environments");
            // The source path is a fixed file under a fixed folder beneath the roaming application
            // data folder.
            var sourcePath =
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "ZalveZo\\Configuration", "EnvironmentsConfiguration.config");

            // With no stored file there is nothing to copy, so a dialog is shown and the export
            // stops.
            if (!File.Exists(sourcePath))
            {
                await DialogHandler.ShowDialogWithResult(Definitions.Dialogs.Messages.EnvironmentNotFound, "YES", "NO", "");
                return;
            }

            var targetDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "Downloads");

            var targetPath = Path.Combine(targetDir, "EnvironmentsConfiguration.config");
            // File.Copy throws if the Downloads folder does not exist or the target is locked;
            // the export then ends with the error logged.
            try
            {
                // The third argument allows overwriting, so an earlier export in Downloads is
                // replaced.
                File.Copy(sourcePath, targetPath, true);
            }
            catch (IOException e)
            {
                TORBEDOR.Logging.LogHelper.LogError($"Export environments failed. {e.Message}");
                return;
            }

            // Hands the folder to Process.Start so the exported file is shown to the user, but
            // only if the folder exists.
            if (Directory.Exists(targetDir))
            {
                System.Diagnostics.Process.Start(targetDir);
            }
            LogExtension.ExtendedLogging("Export environments finished");
        }
    }
}
