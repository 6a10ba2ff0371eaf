/*
 * Hosts the three-step rollout kit wizard: software selection, parameters and download. The code
 * identifies the active step by comparing the type of its content with each step's content type.
 * Continuing from the selection step stores the chosen items. Continuing from the parameter step
 * hands the parameters, plus one download entry per product and plugin, to the download view model
 * and starts the download. Going back from the download step empties that list, so the next start
 * builds it anew.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.WizardSteps.RollOutKit;
using TORBEDOR.Wpf.Common.UI.Commands;
using MaterialDesignExtensions.Model;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class RollOutKitWizardViewModel : LauncherViewModelBase
    {
        private readonly IStep _softwareSelectionStep;
        private readonly IStep _parameterStep;
        private readonly IStep _downloadStep;
        private IStep _activeStep;
        /// <summary>
        /// Filled by Continue on the selection step and read when the parameter step starts the
        /// download, so the selection step has to be passed first.
        /// </summary>
        private List<RollOutKitItem> _selectedProducts;
        private DownloadViewModel _downloadViewModel;

        public RollOutKitWizardViewModel(ILauncherServiceLocator launcherServiceLocator) : base(launcherServiceLocator)
        {
            _softwareSelectionStep = new SoftwareVersionSelectionStep(LauncherServiceLocator);
            _parameterStep = new ParametersStep(LauncherServiceLocator);
            _downloadStep = new DownloadStep(LauncherServiceLocator);

            ContinueCommand = new RelayCommand(Continue, CanContinue);
            BackCommand = new RelayCommand(Back);
            CancelCommand = new RelayCommand(Cancel);

            // The wizard opens on its first step: the stepper's two-way ActiveStep binding takes this value.
            ActiveStep = _softwareSelectionStep;
        }

        public IStep ActiveStep
        {
            get => _activeStep;
            set => Set(ref _activeStep, value);
        }

        public ICommand ContinueCommand { get; set; }

        public ICommand BackCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// The same step instances on every read, so the stepper finds the active step among them.
        /// </summary>
        public IEnumerable<IStep> Steps => new List<IStep>()
        {
            _softwareSelectionStep,
            _parameterStep,
            _downloadStep
        };

        /// <summary>
        /// Acts on whichever step is active when the command runs; content of any other type does
        /// nothing.
        /// </summary>
        public void Continue(object parameter)
        {
            // Steps are told apart only by content type, so two steps with the same content type
            // would both match the first branch that fits.
            if (ActiveStep.Content.GetType() == _softwareSelectionStep.Content.GetType())
            {
                _selectedProducts = ((SoftwareSelectionViewModel)ActiveStep.Content).GetRollOutKitItems();
            }
            else if (ActiveStep.Content.GetType() == _parameterStep.Content.GetType())
            {
                // Not awaited: the method is async void, so Continue returns while the download
                // and kit creation go on.
                GetParametersAndStartDownloadQueue();
            }
            else if (ActiveStep.Content.GetType() == _downloadStep.Content.GetType())
            {
                _downloadViewModel = (DownloadViewModel) _downloadStep.Content;
            }
        }

        /// <summary>
        /// The selection step goes on only while a product is checked.
        /// </summary>
        private bool CanContinue(object parameter)
        {
            return !(ActiveStep.Content is SoftwareSelectionViewModel selection) || selection.CanCreate;
        }

        public void Back(object parameter)
        {
            if (ActiveStep.Content.GetType() == _downloadStep.Content.GetType())
            {
                // The parameter step appends to this list, so it is cleared here; otherwise a
                // later start would add a second set behind the old entries.
                _downloadViewModel = (DownloadViewModel) _downloadStep.Content;
                _downloadViewModel.DownloadItems.Clear();
            }
        }

        public void Cancel(object parameter)
        {
            LogExtension.ExtendedLogging("Cancel rollout kit wizard");
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        /// <summary>
        /// Copies the environment, installation folder and destination folder from the parameter
        /// step into the download view model. It then adds an entry for each selected product,
        /// followed by one for each of its plugins. Two products with one and two plugins give five
        /// entries: P1, its plugin, P2 and its two plugins.
        /// </summary>
        private async void GetParametersAndStartDownloadQueue()
        {
            var content = (ParametersViewModel) ActiveStep.Content;

            _downloadViewModel = (DownloadViewModel) _downloadStep.Content;
            LogExtension.ExtendedLogging("Collect parameters for rollout kit wizard");
            _downloadViewModel.Environment = content.SelectedEnvironment;
            _downloadViewModel.InstallationFolderPath = content.InstallationFolderPath;
            _downloadViewModel.DownloadFolder = content.RollOutKitDestinationFolderPath;

            foreach (var selectedProduct in _selectedProducts)
            {
                _downloadViewModel.DownloadItems.Add(new DownloadItemViewModel(LauncherServiceLocator, selectedProduct));

                foreach (var plugin in selectedProduct.Plugins)
                {
                    // A plugin entry also receives its parent product.
                    _downloadViewModel.DownloadItems.Add(new DownloadItemViewModel(LauncherServiceLocator, plugin, selectedProduct));
                }
            }

            await _downloadViewModel.StartDownloadAndCreateKitAsync(LauncherService, content.SelectedProductDownloadFileType);

            LogExtension.ExtendedLogging("Rollout kit creation finished");
        }
    }
}
