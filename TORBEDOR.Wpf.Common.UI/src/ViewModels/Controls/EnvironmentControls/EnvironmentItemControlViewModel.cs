/*
 * View model for one row in the environment list, or for the placeholder row shown when there are
 * none. It builds a display name and description from the given EnvironmentData. It exposes three
 * commands whose handlers call delegate properties set by the owning list, passing either the
 * environment name or the whole data object upward.
 */
using System.Windows.Input;

using Caliburn.Micro;

using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls
{
    public class EnvironmentItemControlViewModel : ViewModelBase
    {
        private string environmentName;
        private string environmentDescription;
        private bool visibilityNoEnvironmentsExist;

        private readonly EnvironmentData environmentData;

        public EnvironmentItemControlViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler,
            IWindowManager windowManager, EnvironmentData environmentData = null, bool environmentsExists = false) :
            base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            // The list passes true only for its placeholder row, so this flag is set on the item
            // that is built without data.
            VisibilityNoEnvironmentsExist = environmentsExists;
            this.environmentData = environmentData;

            // Without data, the name and description stay null.
            if (this.environmentData != null)
            {
                // For example, Name "Test" with Default true shows "Test (default)". The suffix is
                // for display only.
                EnvironmentName = this.environmentData.Name + (this.environmentData.Default ? " (default)" : string.Empty);
                EnvironmentDescription = this.environmentData.Description;
            }

            OpenEnvironmentCommand = new RelayCommand(OpenEnvironmentView);
            MakeDefaultEnvironmentCommand = new RelayCommand(MakeDefaultEnvironment);
            DeleteEnvironmentCommand = new RelayCommand(DeleteEnvironment);
        }

        /// <summary>
        /// The command handlers invoke these delegates directly, so they must be assigned before a
        /// command runs. The list sets all three on each real environment item.
        /// </summary>
        public OpenEnvironmentClicked OpenEnvironmentClicked { get; set; }

        public ChangeDefaultEnvironment ChangeDefaultEnvironment { get; set; }

        public DeleteChosenEnvironment DeleteChosenEnvironment { get; set; }

        public ICommand OpenEnvironmentCommand { get; set; }

        public ICommand MakeDefaultEnvironmentCommand { get; set; }

        public ICommand DeleteEnvironmentCommand { get; set; }

        public string EnvironmentName
        {
            get => environmentName;
            set => Set(ref environmentName, value);
        }

        public string EnvironmentDescription
        {
            get => environmentDescription;
            set => Set(ref environmentDescription, value);
        }

        public bool VisibilityNoEnvironmentsExist
        {
            get => visibilityNoEnvironmentsExist;
            set => Set(ref visibilityNoEnvironmentsExist, value);
        }

        public void OpenEnvironmentView(object parameter)
        {
            // The raw Name is passed, not the display text, so a row showing "Test (default)"
            // still opens "Test".
            OpenEnvironmentClicked(environmentData.Name);
        }

        public void MakeDefaultEnvironment(object parameter)
        {
            // The whole data object is handed up so the owner can change which environment is the
            // default.
            ChangeDefaultEnvironment(environmentData);
        }

        public void DeleteEnvironment(object parameter)
        {
            DeleteChosenEnvironment(environmentData);
        }
    }
}
