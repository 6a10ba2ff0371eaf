/*
 * Represents one release version of a product in the versions dialog and decides which of the
 * install, update and uninstall buttons it shows. RefreshData rewrites the description as the
 * version plus its release channel. It then compares the item's version with the installed
 * version, read through InstallStatusService by the module's upgrade code, and with the newest
 * entry in the interaction view model's ReleaseVersions. The three commands close the open dialog
 * and forward the action to the shared ProductInteractionViewModel, clearing its
 * SelectedReleaseVersion afterwards.
 */
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Base;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Wpf.Common.UI.Commands;
using Caliburn.Micro;
using System;
using System.Linq;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using TORBEDOR.Launcher.UI.Views.RollOutKitWizard;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Contract.Enums;

namespace TORBEDOR.Launcher.UI.ViewModels.ProductVersions
{
    public class ProductVersionItemViewModel : ProductItemViewModel
    {
        //---------------------------------------------------------------------
        // Private Fields
        //---------------------------------------------------------------------
        private readonly string _releaseChannel;
        /// <summary>
        /// Shared with the parent versions view model and every sibling item; it holds the release
        /// list and the selected version that all items act on.
        /// </summary>
        private readonly ProductInteractionViewModel _productInteractionViewModel;
        private bool _installVisibility;
        private bool _updateVisibility;
        private bool _uninstallVisibility;

        //---------------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------------

        public ProductVersionItemViewModel(ILauncherServiceLocator launcherServiceLocator, InstallationStatus installationStatus, ILauncherModule launcherModule, Version version, ProductInteractionViewModel productInteractionViewModel) : base(launcherServiceLocator, installationStatus, launcherModule )
        {
            ItemVersion = version;
            // Resolved once at construction; a version with no matching release yields an empty
            // channel string.
            _releaseChannel = GetReleaseChannel(ItemVersion);
            _productInteractionViewModel = productInteractionViewModel;

            InstallCommand = new RelayCommand(Install);
            UninstallCommand = new RelayCommand(Uninstall);
            UpdateCommand = new RelayCommand(Update);
        }

        //---------------------------------------------------------------------
        // Public Properties
        //---------------------------------------------------------------------

        public Version ItemVersion { get; private set; }

        public bool InstallVisibility
        {
            get
            {
                return _installVisibility;
            }
            set
            {
                Set(ref _installVisibility, value);
            }
        }

        public bool UninstallVisibility
        {
            get
            {
                return _uninstallVisibility;
            }
            set
            {
                Set(ref _uninstallVisibility, value);
            }
        }

        public bool UpdateVisibility
        {
            get
            {
                return _updateVisibility;
            }
            set
            {
                Set(ref _updateVisibility, value);
            }
        }

        public ICommand InstallCommand { get; set; }
        public ICommand UninstallCommand { get; set; }
        public ICommand UpdateCommand { get; set; }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        public override void RefreshData()
        {
            base.RefreshData();
            ProductTitle = ProductTitle.ToUpper();
            // With version 2.5.1 and channel text C this gives "2.5.1 C"; with an empty channel
            // the text ends in a trailing space.
            ProductDescription = ItemVersion.ToString() + " " + _releaseChannel;

            // Runs last, so visibility reflects the current installation state each time the item
            // is refreshed.
            SetButtonVisibility();
        }

        private void Install(object parameter)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
            // The version is placed on the shared view model only around the ProductInstall call
            // and reset to null afterwards, so it does not stay selected for later actions.
            _productInteractionViewModel.SelectedReleaseVersion = ItemVersion;
            _productInteractionViewModel.ProductInstall(null);
            _productInteractionViewModel.SelectedReleaseVersion = null;
        }

        private void Uninstall(object parameter)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
            // Unlike Install, no version is assigned first; the true argument goes straight to
            // ProductUninstall.
            _productInteractionViewModel.ProductUninstall(true);
            _productInteractionViewModel.SelectedReleaseVersion = null;
        }

        private void Update(object parameter)
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
            _productInteractionViewModel.ProductUpdate(null);
            _productInteractionViewModel.SelectedReleaseVersion = null;
        }
        private void SetButtonVisibility()
        {
            // A new service instance is created on each refresh; a missing result, or one without
            // a Name, means the product is not installed.
            Util.InstallationStatus.ProductVersion installedVersion = new InstallStatusService().GetInstalledProductVersion(LauncherModule.UpgradeCode);

            // Not installed: every version is enabled and offers Install only.
            if (installedVersion?.Name == null)
            {
                IsEnabled = true;
                InstallVisibility = true;
                UninstallVisibility = false;
                UpdateVisibility = false;
                return;
            }

            // VersionString must parse as a Version, otherwise Version.Parse throws.
            var installedProductVersion = Version.Parse(installedVersion.VersionString);

            var latestProductVersion = _productInteractionViewModel.ReleaseVersions
                .OrderByDescending(x => x)
                .FirstOrDefault();

            // With no releases listed, the visibility flags keep their previous values.
            if (latestProductVersion == null) return;

            var itemVersion = ItemVersion;

            // Example with releases 3.0, 2.5 and 2.0 and with 2.5 installed: the 3.0 item is the
            // newest, so it shows Update; had 3.0 been installed it would show Uninstall instead.
            // Install never appears on the newest item once any version is installed.
            if (latestProductVersion == itemVersion)
            {
                IsEnabled = true;
                InstallVisibility = false;
                UninstallVisibility = installedProductVersion == itemVersion;
                UpdateVisibility = installedProductVersion != itemVersion;
            }
            else
            {
                // Older items: the installed one (2.5 above) is enabled and shows Uninstall, while
                // the rest, such as 2.0, show Install but are disabled, so only the installed or
                // the newest version can be acted on.
                IsEnabled = installedProductVersion == itemVersion;
                UninstallVisibility = installedProductVersion == itemVersion;
                InstallVisibility = installedProductVersion != itemVersion;
                UpdateVisibility = false;
            }
        }
    }
}
