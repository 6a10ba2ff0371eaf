using System.Linq;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// The launcher's jobs through 012's view models, as ShellViewModel creates them (issue 11).
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class LauncherUiTests
    {
        [Fact]
        public void SignIn_OpensTheProductListWithLoginService()
        {
            using (var launcher = new LauncherHarness())
            {
                var productList = launcher.SignIn();

                Assert.NotNull(productList);
                var item = Assert.Single(productList.ProductItemViewModels);
                Assert.Equal("Login Service", item.InstallationStatus.Product.Name);
                Assert.DoesNotContain(launcher.Shell.Items, x => x is LoginViewModel);
            }
        }

        [Fact]
        public void SignIn_WithAWrongPassword_ShowsTheFailurePopupAndStaysOnTheLoginPage()
        {
            using (var launcher = new LauncherHarness())
            {
                Assert.Null(launcher.SignIn(LicenseServerFixture.Password + "x"));

                Assert.Contains("|Login failed. Please check your credentials.|OK", launcher.Dialogs.Shown);
                Assert.IsType<LoginViewModel>(launcher.Shell.ActiveItem);
            }
        }
    }
}
