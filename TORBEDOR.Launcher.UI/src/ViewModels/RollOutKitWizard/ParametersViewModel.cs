/*
 * Holds the choices made on the rollout kit wizard's parameters step: target environment,
 * installer file type, kit destination folder and installation folder. The constructor loads
 * environments and settings from configuration and fills in defaults. Each property raises change
 * notification through Set, so bindings follow every change. When the wizard continues from this
 * step, it copies the selected environment, both folders and the file type into the download step
 * before the download starts. Choosing a file type also switches the installation folder's
 * visibility.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    /// <summary>
    /// Wizard step for environment, installer type and folders. The preset environment is the first
    /// one marked Default, or none if the list is empty or missing.
    /// </summary>
    public class ParametersViewModel : LauncherViewModelBase
    {
        private List<EnvironmentData> _environments;
        private EnvironmentData _selectedEnvironment;
        private ProductDownloadFileTypeEnum _selectedProductDownloadFileType;
        private bool _installationFolderVisibility;
        private string _installationFolderPath;
        private string _rollOutKitDestinationFolderPath;

        public ParametersViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            var environmentConfiguration = new EnvironmentConfiguration();
            // The null-conditional leaves Environments null when LoadEnvironmentsData returns
            // null; the check below then skips preselection.
            Environments = environmentConfiguration.LoadEnvironmentsData()?.Environments;
            if (Environments != null)
            {
                SelectedEnvironment = Environments.FirstOrDefault(x => x.Default);
            }
            // An unset USERPROFILE yields null here, and Path.Combine throws ArgumentNullException
            // on a null argument.
            var userProfileFolder = Environment.GetEnvironmentVariable("USERPROFILE");
            // For a profile folder P this gives P\Downloads\Rollout-Kit. The wizard uses this
            // value to replace DownloadViewModel's own default folder.
            RollOutKitDestinationFolderPath = Path.Combine(userProfileFolder, "Downloads", "Rollout-Kit");
            var settingsConfiguration = new SettingsConfiguration();
            // An installation path from settings takes priority; otherwise this fixed default path
            // is used.
            InstallationFolderPath = !string.IsNullOrEmpty(settingsConfiguration.InstallationPath) ? settingsConfiguration.InstallationPath : Logic.Definitions.Directories.DefaultPaths.Ensemble;
            // The file type field is not set in the constructor, so it keeps the enum's default
            // value. The visibility is not derived from it until the setter runs.
            InstallationFolderVisibility = true;
        }

        public string StepInstructions => RollOutKit.Instructions.Parameters;

        public string Header => RollOutKit.Header.Parameters;

        /// <summary>
        /// Lists every enum value in declaration order, so each member added to the enum appears in
        /// the selection without further code.
        /// </summary>
        public IEnumerable<ProductDownloadFileTypeEnum> ProductDownloadFileTypes => Enum.GetValues(typeof(ProductDownloadFileTypeEnum)).Cast<ProductDownloadFileTypeEnum>();

        public ProductDownloadFileTypeEnum SelectedProductDownloadFileType
        {
            get => _selectedProductDownloadFileType;
            set
            {
                // The installation folder is shown only for Msi, and the visibility is updated
                // before the stored value changes.
                InstallationFolderVisibility = value == ProductDownloadFileTypeEnum.msi;
                Set(ref _selectedProductDownloadFileType, value);
            }
        }

        public List<EnvironmentData> Environments
        {
            get => _environments;
            set => Set(ref _environments, value);
        }

        public EnvironmentData SelectedEnvironment
        {
            get => _selectedEnvironment;
            set => Set(ref _selectedEnvironment, value);
        }

        public bool InstallationFolderVisibility
        {
            get => _installationFolderVisibility;
            set => Set(ref _installationFolderVisibility, value);
        }

        public string RollOutKitDestinationFolderPath
        {
            get => _rollOutKitDestinationFolderPath;
            set => Set(ref _rollOutKitDestinationFolderPath, value);
        }

        public string InstallationFolderPath
        {
            get => _installationFolderPath;
            set => Set(ref _installationFolderPath, value);
        }
    }
}
