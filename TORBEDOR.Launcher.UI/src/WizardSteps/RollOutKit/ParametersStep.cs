using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using MaterialDesignExtensions.Model;

namespace TORBEDOR.Launcher.UI.WizardSteps.RollOutKit
{
    /// <summary>
    /// Roll-out kit wizard step 2: environment, kit type, installation and destination folders.
    /// </summary>
    public class ParametersStep : IStep
    {
        public ParametersStep(ILauncherServiceLocator launcherServiceLocator)
        {
            Content = new ParametersViewModel(launcherServiceLocator);
        }

        /// <summary>
        /// Title shown above the step.
        /// </summary>
        public object Header => Definitions.RollOutKit.Header.Parameters;

        /// <summary>
        /// The step's view model; the wizard recognises the step by its type.
        /// </summary>
        public object Content { get; }
    }
}
