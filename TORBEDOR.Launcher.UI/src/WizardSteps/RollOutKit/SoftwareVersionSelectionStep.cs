using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using MaterialDesignExtensions.Model;

namespace TORBEDOR.Launcher.UI.WizardSteps.RollOutKit
{
    /// <summary>
    /// Roll-out kit wizard step 1: selects the products, versions and plug-ins of the kit.
    /// </summary>
    public class SoftwareVersionSelectionStep : IStep
    {
        public SoftwareVersionSelectionStep(ILauncherServiceLocator launcherServiceLocator)
        {
            Content = new SoftwareSelectionViewModel(launcherServiceLocator);
        }

        /// <summary>
        /// Title shown above the step.
        /// </summary>
        public object Header => Definitions.RollOutKit.Header.SoftwareSelection;

        /// <summary>
        /// The step's view model; the wizard recognises the step by its type.
        /// </summary>
        public object Content { get; }
    }
}
