/*
 * Backs the product versions dialog. RefreshData sorts the product's release versions newest first
 * into the shared ProductInteractionViewModel, builds a highlighted item for the newest version
 * and a list of up to three further versions, and refreshes each one so its buttons are set. The
 * labels are read from Definitions.Dialogs, two commands open external pages through
 * Process.Start, and Done clears the selected release and closes the dialog. All item view models
 * share the same ProductInteractionViewModel, so the release list has to be assigned before any
 * item refreshes.
 */
using TORBEDOR.License.Api.Data;
using System;
using System.Linq;
using System.Windows.Input;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Wpf.Common.UI.Commands;
using System.Diagnostics;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Launcher.Contract.Data;
using Caliburn.Micro;
using TORBEDOR.Launcher.Contract.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Timers;

namespace TORBEDOR.Launcher.UI.ViewModels.ProductVersions
{
    public class ProductVersionsViewModel : LauncherViewModelBase
    {
        //---------------------------------------------------------------------
        // Private Fields
        //---------------------------------------------------------------------
        private readonly ProductInteractionViewModel _productInteractionViewModel;
        private readonly InstallationStatus _installationStatus;
        private readonly ILauncherModule _launcherModule;
        private ProductVersionItemViewModel _latestVersionItemViewModel;
        private string _title;

        //---------------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------------

        public ProductVersionsViewModel(ILauncherServiceLocator launcherServiceLocator, InstallationStatus installationStatus, ILauncherModule launcherModule, ProductInteractionViewModel productInteractionViewModel) : base(launcherServiceLocator)
        {
            _productInteractionViewModel = productInteractionViewModel;
            _installationStatus = installationStatus;
            _launcherModule = launcherModule;
            // Uses the product's Name, unlike the item titles, which come from DisplayName.
            Title = installationStatus.Product.Name.RemoveCompanyInitials();
            LookingForChangesCommand = new RelayCommand(OpenReleaseNotes);
            OlderReleasesCommand = new RelayCommand(OpenCustomerPortal);
            DoneCommand = new RelayCommand(Done);
        }

        //---------------------------------------------------------------------
        // Public Properties
        //---------------------------------------------------------------------

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                Set(ref _title, value);
            }
        }

        public string LookingForChangesLabel
        {
            get
            {
                return Definitions.Dialogs.Messages.LookingForChanges;
            }
        }

        public string LookingForChangesContent
        {
            get
            {
                return Definitions.Dialogs.Buttons.ViewChangeLog;
            }
        }
        public ICommand LookingForChangesCommand { get; set; }

        public string OlderReleasesLabel
        {
            get
            {
                return Definitions.Dialogs.Messages.OlderReleases;
            }
        }

        public string OlderReleasesContent
        {
            get
            {
                return Definitions.Dialogs.Buttons.OlderReleases;
            }
        }
        public ICommand OlderReleasesCommand { get; set; }

        public ICommand DoneCommand { get; set; }

        public ProductVersionItemViewModel LatestVersionItemViewModel
        {
            get
            {
                return _latestVersionItemViewModel;
            }
            set
            {
                Set(ref _latestVersionItemViewModel, value);
            }
        }

        /// <summary>
        /// Stays null until RefreshData runs; each refresh replaces it with a new collection rather
        /// than changing the existing one.
        /// </summary>
        public ObservableCollection<ProductVersionItemViewModel> ProductVersionItemViewModels { get; set; }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------
        public override void RefreshData()
        {
            // Assigned before any item is created, so the items below read the freshly sorted list
            // when they look up the newest version.
            _productInteractionViewModel.ReleaseVersions = new System.Collections.ObjectModel.ObservableCollection<Version>(
                _installationStatus.Product.Releases.Select(release => release.Version).OrderByDescending(x => x));

            // The first entry is the newest release; with no releases there is no latest-version
            // item.
            LatestVersionItemViewModel = _productInteractionViewModel.ReleaseVersions.Count == 0 ? null : new ProductVersionItemViewModel(LauncherServiceLocator, _installationStatus, _launcherModule, _productInteractionViewModel.ReleaseVersions.FirstOrDefault(), _productInteractionViewModel);
            LatestVersionItemViewModel?.RefreshData();

            ProductVersionItemViewModels = new ObservableCollection<ProductVersionItemViewModel>();

            foreach (var itemVersion in _productInteractionViewModel.ReleaseVersions)
            {
                // Skips the newest version, which is already shown separately, and stops adding
                // after three entries. Example: releases 2.1, 2.0, 1.2, 1.1 and 1.0 give latest
                // 2.1 and the list 2.0, 1.2, 1.1, so 1.0 is not shown. With no releases the loop
                // has nothing to visit, so the null LatestVersionItemViewModel is never read.
                if (!(ProductVersionItemViewModels.Count >= 3) && !(LatestVersionItemViewModel.ItemVersion == itemVersion))
                {
                    var productItemViewModel = new ProductVersionItemViewModel(LauncherServiceLocator, _installationStatus, _launcherModule, itemVersion, _productInteractionViewModel);
                    // Refreshed before it is added, so the item's description and buttons are
                    // already set when the view first sees it.
                    productItemViewModel.RefreshData();

                    ProductVersionItemViewModels.Add(productItemViewModel);
                }
            }
        }

        private void OpenReleaseNotes(object obj)
        {
            // Process.Start with an address hands it to the shell's default handler.
            Process.Start("https://support.example/hc/en-us/sections/release-history");
        }

        private void OpenCustomerPortal(object obj)
        {
            Process.Start("https://portal.example/");
        }

        private void Done(object parameter)
        {
            // Resetting the selection before closing leaves no version chosen for later actions.
            _productInteractionViewModel.SelectedReleaseVersion = null;
            MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(null, null);
        }
    }
}
