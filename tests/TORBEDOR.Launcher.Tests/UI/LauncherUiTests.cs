/*
 * Drives the launcher's view models through a LauncherHarness, the way a user would: each test
 * signs in, then works the top bar, the settings tab or the login page, and checks the results.
 * Results are checked in three places: view model state, configuration read back through fresh
 * configuration objects, and process-wide services such as LauncherStatusService.Instance and
 * NotificationService. Work that finishes on another thread is polled with Wait.Until rather than
 * awaited. The xUnit collection attribute runs these tests one at a time with the other tests in
 * AppDataCollection, since they share on-disk settings.
 */
using System.Linq;
using System.Net;
using System.Reflection;
using TORBEDOR.License.Api.Cryptlex;
using TORBEDOR.License.Api.Cryptlex.Services;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.WpfCommon;
using TORBEDOR.Launcher.UI.Definitions;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.Launcher.UI.ViewModels.Settings;
using TORBEDOR.Launcher.UI.ViewModels.Settings.Environments;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Services;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// The launcher's jobs through TORBEDOR.Launcher.UI's view models, as ShellViewModel creates them: sign in, the top
    /// bar's update check and sign-out, the settings pages.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class LauncherUiTests
    {
        [Fact]
        public void SignIn_OpensTheProductListWithLoginService()
        {
            // The using block disposes the harness even when an assertion throws, so the next test
            // starts from a new harness.
            using (var launcher = new LauncherHarness())
            {
                // SignIn returns the product list view model on success and null on failure, as
                // the wrong-password test relies on.
                var productList = launcher.SignIn();

                Assert.NotNull(productList);
                // Assert.Single both checks that there is exactly one tile and returns it for the
                // name check.
                var item = Assert.Single(productList.ProductItemViewModels);
                Assert.Equal("Login Service", item.InstallationStatus.Product.Name);
                // The login page is removed from the shell's items after sign-in, not merely
                // deactivated.
                Assert.DoesNotContain(launcher.Shell.Items, x => x is LoginViewModel);
                Assert.Equal(productList.ViewName, launcher.Shell.TopBarViewModel.HeaderName);
            }
        }

        [Fact]
        public void SignIn_WithAWrongPassword_ShowsTheFailurePopupAndStaysOnTheLoginPage()
        {
            using (var launcher = new LauncherHarness())
            {
                // Appending a character makes the fixture's password wrong, so sign-in fails and
                // no product list is returned.
                Assert.Null(launcher.SignIn(LicenseServerFixture.Password + "x"));

                // Dialogs.Shown records each dialog as one '|'-joined string; here the first field
                // is empty, followed by the message and the button text.
                Assert.Contains("|Login failed. Please check your credentials.|OK", launcher.Dialogs.Shown);
                Assert.IsType<LoginViewModel>(launcher.Shell.ActiveItem);
            }
        }

        [Fact]
        public void TopBar_CheckForUpdates_RefreshesTheProductListAndReportsCompletion()
        {
            using (var launcher = new LauncherHarness())
            {
                var productList = launcher.SignIn();

                // The update check finishes asynchronously and reports completion through the
                // shell's message queue.
                launcher.Shell.TopBarViewModel.CheckForUpdates(null);

                // TryDequeue removes each message it reads, so every poll consumes one entry and
                // earlier messages are discarded until the completion text appears. The
                // null-conditional plus "== true" treats a queue that is not yet bound as "not
                // yet".
                Assert.True(Wait.Until(() => launcher.Shell.BoundMessageQueue?.TryDequeue(out var message) == true && (string)message.Content == "Update Check completed"));
                Assert.Equal("Login Service", Assert.Single(productList.ProductItemViewModels).InstallationStatus.Product.Name);
                // Once the refresh ends, the busy panel must be hidden again.
                Assert.False(productList.VisibilityBusyStackPanel);
            }
        }

        [Fact]
        public void UnreachableUpdateRepository_IsShownInTheStatusBar_InstallCheckAndSettingsGoOn()
        {
            using (var launcher = new LauncherHarness())
            {
                // Writes a local address on port 1, where nothing is expected to listen, as the
                // main updates repository before sign-in, so the update check has no server to
                // reach.
                new DevelopmentConfiguration().TestRepoForMainUpdatesUrl = "http://127.0.0.1:1/Launcher/";
                // Saves a default environment before sign-in, as each test that installs does.
                new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);

                tile.InstallProductCommand.Execute(null);
                // The install may take up to 60 seconds; it is finished once the tile offers Open
                // and is no longer processing.
                Assert.True(Wait.Until(() => tile.ProductInteractionViewModel.CommandStatus == OperationStatusEnum.Open && !tile.ProductInteractionViewModel.IsProcessing, 60000));
                // The update check still reports completion even though the repository does not
                // answer.
                launcher.Shell.TopBarViewModel.CheckForUpdates(null);
                Assert.True(Wait.Until(() => launcher.Shell.BoundMessageQueue?.TryDequeue(out var message) == true && (string)message.Content == "Update Check completed"));
                // Opening settings puts a SettingsTabViewModel in the shell, with the general page
                // as its active item.
                launcher.Shell.TopBarViewModel.Settings(null);

                Assert.IsType<SettingsViewModel>(Assert.IsType<SettingsTabViewModel>(launcher.Shell.ActiveItem).ActiveItem);
                // The failed repository shows up as an entry in the singleton status list, matched
                // by its message text.
                Assert.Contains(LauncherStatusService.Instance.GetLauncherStatusList(), x => x.Message == LauncherStatusDefinitions.UpdateServerNotAvailable.Message);
                launcher.Shell.TopBarViewModel.PreviousPage();

                // PreviousPage leaves settings and returns to the product list.
                Assert.IsType<ProductListViewModel>(launcher.Shell.ActiveItem);
            }
        }

        [Fact]
        public void TopBar_SignOut_ReturnsToTheLoginPageSignedOut()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.SignIn();

                // Logout switches the active item asynchronously, so the next line polls for the
                // login page.
                launcher.Shell.TopBarViewModel.Logout(null);

                Assert.True(Wait.Until(() => launcher.Shell.ActiveItem is LoginViewModel));
                Assert.False(launcher.LicenseService.IsLoggedIn());
            }
        }

        [Fact]
        public void Settings_GeneralPageShowsItsList_GeneralDeveloperAndProxyPages_WriteTheirSettings()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.SignIn();
                launcher.Shell.TopBarViewModel.Settings(null);
                // The settings tab becomes the shell's active item, and its own active item is the
                // current page.
                var settings = Assert.IsType<SettingsTabViewModel>(launcher.Shell.ActiveItem);
                var general = Assert.IsType<SettingsViewModel>(settings.ActiveItem);
                Assert.True(general.VisibilityListStackPanel);

                // Each setter persists its value at once; no save call follows before the
                // read-back below.
                general.ShowNotifications = false;
                general.LoggingEnabled = true;
                general.InstallationFolderPath = launcher.Workspace.Combine("Programs");
                general.TestRepoUrl = "http://127.0.0.1:1/Launcher/";

                // A fresh configuration object reads from storage, which proves the page wrote the
                // values rather than only holding them.
                var written = new SettingsConfiguration();
                Assert.False(written.ShowNotifications);
                Assert.True(written.LoggingEnabled);
                Assert.Equal(launcher.Workspace.Combine("Programs"), written.InstallationPath);
                Assert.Equal("http://127.0.0.1:1/Launcher/", new DevelopmentConfiguration().TestRepoForMainUpdatesUrl);

                // OpenProxyView replaces the tab's active page with the proxy page.
                settings.OpenProxyView();
                var proxy = Assert.IsType<ProxySettingsViewModel>(settings.ActiveItem);
                proxy.IsAutoDetect = false;
                proxy.Address = "127.0.0.1";
                proxy.Port = "3128";

                var proxyWritten = new ProxyConfiguration();
                // Comparing all three values as one array reports every mismatch in a single
                // failure.
                Assert.Equal(new object[] { false, "127.0.0.1", "3128" }, new object[] { proxyWritten.IsAutoDetect, proxyWritten.Address, proxyWritten.Port });
                Assert.Equal("http://127.0.0.1:3128/", new ProxyHelper().GetWebProxyIfConfigured().Address.ToString());
                // The licence service's requests take the edited address and port at once.
                var api = typeof(CryptlexLicenseService).GetField("_cryptlexApi", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(launcher.LicenseService);
                // Follows the private chain from the licence service to its _cryptlexApi and then
                // to that object's _client; the client's Proxy is read through reflection because
                // its type is not referenced here.
                var client = typeof(Api).GetField("_client", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(api);
                Assert.Equal("http://127.0.0.1:3128/", ((WebProxy)client.GetType().GetProperty("Proxy").GetValue(client)).Address.ToString());
            }
        }

        [Fact]
        public void Notifications_ShownWhileTheSettingIsOn_AndAlwaysForThoseThatMustShow()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.SignIn();
                launcher.Shell.TopBarViewModel.Settings(null);
                var general = Assert.IsType<SettingsViewModel>(((SettingsTabViewModel)launcher.Shell.ActiveItem).ActiveItem);
                var notification = new NotificationEvent("Update installed", "Latest version");
                // The error event passes the Error icon and true as its last argument; the
                // assertions below show it is still shown when notifications are off.
                var error = new NotificationEvent("Error occured", "Failed", NotifyIconEnum.Error, true);

                general.ShowNotifications = false;
                // NotificationService reads the setting that the general page has just written.
                Assert.False(NotificationService.IsShown(notification));
                Assert.True(NotificationService.IsShown(error));

                general.ShowNotifications = true;
                Assert.True(NotificationService.IsShown(notification));
            }
        }

        [Fact]
        public void Settings_EnvironmentsPage_AddOpensTheEnvironmentPage()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.SignIn();
                launcher.Shell.TopBarViewModel.Settings(null);
                var settings = Assert.IsType<SettingsTabViewModel>(launcher.Shell.ActiveItem);

                // OpenEnvironmentsView swaps the tab's active page to the environments list.
                settings.OpenEnvironmentsView();
                var environments = Assert.IsType<EnvironmentsViewModel>(settings.ActiveItem);
                // Adding an environment navigates the shell itself, not the settings tab, so the
                // next line waits on the shell's active item.
                environments.AddEnvironmentClicked();

                Assert.True(Wait.Until(() => launcher.Shell.ActiveItem is EnvironmentDetailsControlViewModel));
                // The top bar's header switches to the environment page's upper-case name.
                Assert.Equal("ENVIRONMENT", launcher.Shell.TopBarViewModel.HeaderName);
            }
        }
    }
}
