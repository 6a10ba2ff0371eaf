/*
 * View model for the environment list. It turns an EnvironmentsData into one item view model per
 * environment, sorted by name, or into a single placeholder item when there is nothing to show.
 * Commands raised on each item flow back through this class's forwarding methods to delegate
 * properties the owner sets, and the add and export commands call owner delegates the same way.
 * Export can only execute while at least one environment is loaded.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

using Caliburn.Micro;

using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls
{
    public class EnvironmentListControlViewModel : ViewModelBase
    {
        /// <summary>
        /// The collection is initialized eagerly so LoadEnvironments can Clear and Add during
        /// construction.
        /// </summary>
        private ObservableCollection<EnvironmentItemControlViewModel> environmentItemControlViewModels = new ObservableCollection<EnvironmentItemControlViewModel>();

        private bool exportEnabled;

        public EnvironmentListControlViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler,
            IWindowManager windowManager, EnvironmentsData environmentsData = null) :
            base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            LoadEnvironments(environmentsData);
            // The can-execute check reads ExportEnabled, which LoadEnvironments keeps in step with
            // whether any environment is listed.
            ExportConfigurationCommand = new RelayCommand(ExportConfiguration, param => ExportEnabled);
            AddEnvironmentCommand = new RelayCommand(AddEnvironment);
        }

        /// <summary>
        /// These are owner-supplied callbacks, and each is invoked without a null check, so the
        /// owner must assign the ones whose commands can run.
        /// </summary>
        public AddEnvironmentClicked AddEnvironmentClicked { get; set; }

        public OpenEnvironmentClicked OpenEnvironmentClicked { get; set; }

        public ChangeDefaultEnvironment ChangeDefaultEnvironment { get; set; }

        public DeleteChosenEnvironment DeleteChosenEnvironment { get; set; }

        public ExportConfiguration ExportConfigurationDelegate { get; set; }

        public ICommand AddEnvironmentCommand { get; set; }

        public ICommand ExportConfigurationCommand { get; set; }

        public ObservableCollection<EnvironmentItemControlViewModel> EnvironmentItemControlViewModels
        {
            get => environmentItemControlViewModels;
            set => Set(ref environmentItemControlViewModels, value);
        }

        public bool ExportEnabled
        {
            get => exportEnabled;
            set => Set(ref exportEnabled, value);
        }

        /// <summary>
        /// This can be called again to reload. Each call clears the collection before refilling it,
        /// so items never accumulate across loads.
        /// </summary>
        public void LoadEnvironments(EnvironmentsData environmentsData)
        {
            if (environmentsData != null)
            {
                EnvironmentItemControlViewModels.Clear();
                // The sorted result replaces the local reference, so the loop and both count
                // checks use the sorted data.
                environmentsData = EnvironmentsHelper.SortEnvironmentsByName(environmentsData, true);

                foreach (var environment in environmentsData.Environments)
                {
                    // Item delegates point at this class's methods rather than at the current
                    // delegate values. The owner may therefore assign or swap this class's
                    // delegates after loading, and items still reach the latest ones.
                    EnvironmentItemControlViewModels.Add(new EnvironmentItemControlViewModel(EventAggregator,
                        ValidationService, DialogHandler, WindowManager, environment)
                    {
                        ChangeDefaultEnvironment = MakeEnvironmentDefault,
                        OpenEnvironmentClicked = OpenEnvironmentDetails,
                        DeleteChosenEnvironment = DeleteEnvironment
                    });
                }

                // With zero environments, one placeholder item is added and ExportEnabled becomes
                // false. With three environments, three items are added and ExportEnabled becomes
                // true.
                if (environmentsData.Environments.Count == 0)
                {
                    EnvironmentItemControlViewModels.Add(new EnvironmentItemControlViewModel(EventAggregator,
                        ValidationService, DialogHandler, WindowManager, environmentsExists: true));
                }

                ExportEnabled = environmentsData.Environments.Count > 0;
            }

            else
            {
                // Null input is treated like an empty set: only the placeholder is shown and
                // export is disabled.
                EnvironmentItemControlViewModels.Clear();

                EnvironmentItemControlViewModels.Add(new EnvironmentItemControlViewModel(EventAggregator,
                    ValidationService, DialogHandler, WindowManager, environmentsExists: true));
                ExportEnabled = false;
            }
        }

        public void AddEnvironment(object parameter)
        {
            AddEnvironmentClicked();
        }

        /// <summary>
        /// The raw environment name received from the item is passed on unchanged.
        /// </summary>
        public void OpenEnvironmentDetails(string environment)
        {
            OpenEnvironmentClicked(environment);
        }

        public void MakeEnvironmentDefault(EnvironmentData environmentData)
        {
            ChangeDefaultEnvironment(environmentData);
        }

        public void DeleteEnvironment(EnvironmentData environmentData)
        {
            DeleteChosenEnvironment(environmentData);
        }

        public void ExportConfiguration(object parameter)
        {
            ExportConfigurationDelegate();
        }
    }
}
