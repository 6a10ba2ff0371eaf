using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using MaterialDesignExtensions.Model;

namespace TORBEDOR.Launcher.UI.WizardSteps.RollOutKit
{
    /// <summary>
    /// Roll-out kit wizard step 3: downloads the selected items and creates the kit.
    /// </summary>
    public class DownloadStep : IStep
    {
        public DownloadStep(ILauncherServiceLocator launcherServiceLocator)
        {
            Content = new DownloadViewModel(launcherServiceLocator);
        }

        /// <summary>
        /// Title shown above the step.
        /// </summary>
        public object Header => Definitions.RollOutKit.Header.Download;

        /// <summary>
        /// The step's view model; the wizard recognises the step by its type.
        /// </summary>
        public object Content { get; }
    }
}
