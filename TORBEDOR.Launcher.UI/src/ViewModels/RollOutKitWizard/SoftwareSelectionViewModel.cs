/*
 * Drives the software selection step of the roll-out kit wizard. At construction it reads the
 * launcher service's product-to-module mapping and creates a selection item for each product whose
 * module is installable. Each item's property changes re-raise CanCreate, so the view can enable
 * creation once any item is checked. GetRollOutKitItems turns the checked items into
 * RollOutKitItem records carrying the product, chosen version, license key, module and selected
 * plugins. SelectAll checks every item.
 */
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Wpf.Common.UI.Commands;
using Caliburn.Micro;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class SoftwareSelectionViewModel : LauncherViewModelBase
    {
        //---------------------------------------------------------------------
        // Private Fields
        //---------------------------------------------------------------------
        private bool _canCreate;

        //---------------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------------
        public SoftwareSelectionViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            // get list of installed / available TORBEDOR products and versions
            if (SoftwareSelectionItemViewModels == null)
            {
                // Must run before CanCreate is read, because its getter queries the item
                // collection.
                GetProductsFromService();
            }

            // checked items for roll out kit
            CheckedItems = new List<RollOutKitItem>();
            SelectAll = new RelayCommand(SelectAllProducts);
        }

        //---------------------------------------------------------------------
        // Public Properties
        //---------------------------------------------------------------------

        public string Header
        {
            get
            {
                return RollOutKit.Header.SoftwareSelection;
            }
        }

        public string StepInstructions
        {
            get
            {
                return RollOutKit.Instructions.SoftwareSelection;
            }
        }

        public ICommand SelectAll { get; set; }

        public string NothingSelectedError
        {
            get
            {
                return RollOutKit.ErrorMessage.NoProductSelected;
            }
        }
        public List<RollOutKitItem> CheckedItems { get; set; }


        public bool CanCreate
        {
            get
            {
                // Recomputed from the items on each read; the _canCreate field written by the
                // setter is not read here, so the setter's role is to raise the change
                // notification.
                return SoftwareSelectionItemViewModels.Any(x => x.IsChecked);
            }
            set
            {
                Set(ref _canCreate, value);
            }
        }

        public ObservableCollection<SoftwareSelectionItemViewModel> SoftwareSelectionItemViewModels { get; set; }
        

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        private void GetProductsFromService()
        {
            if (SoftwareSelectionItemViewModels == null)
            {
                SoftwareSelectionItemViewModels = new ObservableCollection<SoftwareSelectionItemViewModel>();
            }

            // Clearing keeps the same collection instance, so a view bound to it sees the rebuild.
            SoftwareSelectionItemViewModels.Clear();

            var productModuleMapping = LauncherServiceLocator.GetService<ILauncherService>().ProductModuleMapping;

            foreach (var module in productModuleMapping)
            {
                // A fresh status that holds only the Product, with no installed-state data
                // attached to these items.
                var installationStatus = new Contract.Data.InstallationStatus
                {
                    Product = module.Key
                };

                // Modules that are null or not of the Installable type produce no item, so the
                // wizard lists only installable products.
                if (module.Value != null && module.Value.ModuleType == Contract.Enums.ModuleTypeEnum.Installable)
                {
                    var item = new SoftwareSelectionItemViewModel(LauncherServiceLocator, installationStatus, module.Value);
                    // Passes the recomputed value through the setter, which raises the change for the view.
                    item.PropertyChanged += (sender, args) => CanCreate = CanCreate;
                    SoftwareSelectionItemViewModels.Add(item);
                }
            }
        }

        public List<RollOutKitItem> GetRollOutKitItems()
        {
            // Output follows the order of SoftwareSelectionItemViewModels, and an empty list
            // results when nothing is checked. The license key is looked up by product Id through
            // LauncherService at call time, and an item without plugin view models gets an empty
            // plugin list instead of null.
            return SoftwareSelectionItemViewModels.Where(x => x.IsChecked)
                                                  .Select(checkedItem => new RollOutKitItem
                                                  {
                                                      Product = checkedItem.InstallationStatus.Product,
                                                      ReleaseVersion = checkedItem.GetSelectedVersion(),
                                                      LicenseKey = LauncherService.GetLicenseKeyById(checkedItem.InstallationStatus.Product.Id),
                                                      LauncherModule = checkedItem.ProductModule,
                                                      Plugins = checkedItem.SelectablePluginViewModels != null? checkedItem.SelectablePluginViewModels.Where(x => x.IsSelected).Select(x => x.Plugin).ToList(): new List<License.Api.Data.Plugin>()
                                                  })
                                                  .ToList();
        }

        private void SelectAllProducts(object parameters)
        {
            // ToList iterates a copy of the collection; only unchecked items are assigned, so
            // items already checked get no assignment.
            SoftwareSelectionItemViewModels.ToList().ForEach(x => 
                                                             { 
                                                                 if (!x.IsChecked)
                                                                 {
                                                                     x.IsChecked = true;
                                                                 }
                                                             });
        }
    }
}
