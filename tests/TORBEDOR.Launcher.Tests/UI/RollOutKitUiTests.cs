using System.Linq;
using Caliburn.Micro;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using TORBEDOR.License.Api.Exceptions;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// The roll-out kit wizard as the top bar opens it, stepped as its stepper steps it.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class RollOutKitUiTests
    {
        [Fact]
        public void Wizard_OpensOnItsFirstStep_GoesOnOnlyWithAProductChecked_TheRefusedLicenceKeyStopsTheKit()
        {
            var userProfile = System.Environment.GetEnvironmentVariable("USERPROFILE");
            try
            {
                using (var launcher = new LauncherHarness())
                {
                    // The kit folders lie under the Windows user profile, here the test's workspace.
                    System.Environment.SetEnvironmentVariable("USERPROFILE", launcher.Workspace.Root);
                    launcher.SignIn();
                    // The locator the shell built (its services are static): the top bar creates the wizard with it.
                    var locator = new LauncherServiceLocator();
                    locator.Register<IEventAggregator>(launcher.EventAggregator);
                    locator.Register<IValidationService>(new ValidationService());
                    locator.Register<IDialogHandler>(launcher.Dialogs);
                    locator.Register<IWindowManager>(launcher.WindowManager);
                    locator.Register<ILauncherService>(launcher.LauncherService);
                    locator.Register(launcher.LicenseService);
                    var wizard = new RollOutKitWizardViewModel(locator);
                    var steps = wizard.Steps.ToList();

                    // The stepper's two-way binding takes the wizard's active step when the view opens.
                    Assert.Same(steps[0], wizard.ActiveStep);
                    var selection = (SoftwareSelectionViewModel)steps[0].Content;
                    Assert.Equal("Login Service", Assert.Single(selection.SoftwareSelectionItemViewModels).InstallationStatus.Product.Name);
                    Assert.Equal(new[] { ProductDownloadFileTypeEnum.msi, ProductDownloadFileTypeEnum.zip },
                        ((ParametersViewModel)steps[1].Content).ProductDownloadFileTypes);

                    // The stepper's Continue asks the continue command first: nothing checked, no going on.
                    Assert.False(wizard.ContinueCommand.CanExecute(null));
                    Assert.PropertyChanged(selection, nameof(selection.CanCreate), () => selection.SelectAll.Execute(null));
                    Assert.True(wizard.ContinueCommand.CanExecute(null));
                    // The licence endpoint refuses every key: no kit is built without one.
                    Assert.ThrowsAny<LicenseException>(() => wizard.ContinueCommand.Execute(null));
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("USERPROFILE", userProfile);
            }
        }
    }
}
