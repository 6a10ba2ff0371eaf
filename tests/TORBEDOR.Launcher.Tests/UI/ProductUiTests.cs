/*
 * Drives a product tile's install, start and uninstall through InstallableItemViewModel and its
 * ProductInteractionViewModel against the harness's licence server. Outcomes are checked on the
 * tile's status and visibility flags, on the server's recorded requests and on
 * InstallStatusService, which looks the product up by its module's UpgradeCode. Tests that install
 * first save a default environment and then sign in, because the server data they edit is read at
 * sign-in. The nested handler simulates a dropped connection: it takes the interaction's own
 * handler out of NetworkCheck and calls it when the first download progress event is published.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.WpfCommon;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.Launcher.UI.ViewModels.ProductVersions;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Security;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// A product's jobs from its tile on the product list (InstallableItemViewModel and its
    /// ProductInteractionViewModel), installing through the Windows Installer stand-in.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class ProductUiTests
    {
        [Fact]
        public void Tile_InstallStartAndUninstall_StatusFollows()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.Server.AddProductExecutable("1.38.0.0");
                // The environment password is saved encrypted through CryptoHelper, not as plain
                // text.
                new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData
                {
                    Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", EnvironmentUser = "launcher",
                    Password = new CryptoHelper().Encrypt("secret"), Default = true
                }, null);
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);
                var interaction = tile.ProductInteractionViewModel;
                // ProductModuleMapping holds one product here, and its module supplies the
                // UpgradeCode and the running check used below.
                var product = launcher.LauncherService.ProductModuleMapping.Keys.Single();
                var module = launcher.LauncherService.ProductModuleMapping[product];
                // Before the install, the tile's command is Install.
                Assert.Equal(OperationStatusEnum.Install, interaction.CommandStatus);

                tile.InstallProductCommand.Execute(null);
                // On a timeout, the failure message shows the reached status and every dialog
                // shown, for diagnosis.
                Assert.True(Wait.Until(() => interaction.CommandStatus == OperationStatusEnum.Open && !interaction.IsProcessing, 60000),
                    interaction.CommandStatus + " " + string.Join(";", launcher.Dialogs.Shown));
                // GetInstalledProductVersion returns null when nothing is installed under the
                // UpgradeCode, as the check after the uninstall shows.
                Assert.Equal("1.38.0.0", new InstallStatusService().GetInstalledProductVersion(module.UpgradeCode).VersionString);
                Assert.True(tile.ContextItemProductInstalledVisibility);

                tile.OpenProductCommand.Execute(null);
                // Starting the product is asynchronous, so its running state is polled.
                Assert.True(Wait.Until(() => module.IsProductRunning(product)));

                tile.UninstallCommand.Execute(null);
                Assert.True(Wait.Until(() => interaction.CommandStatus == OperationStatusEnum.Install && !interaction.IsProcessing, 60000));
                // Uninstalling also leaves the started product no longer running.
                Assert.False(module.IsProductRunning(product));
                Assert.Null(new InstallStatusService().GetInstalledProductVersion(module.UpgradeCode));
                Assert.True(tile.ContextItemInstallVisibility);
            }
        }

        [Fact]
        public void Tile_InstallWithACorruptDownload_ShowsTheErrorAndStaysUninstalled()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.Server.EditData(data => data["releases"].Single(x => (string)x["version"] == "1.38.0.0")["files"][0]["checksum"] = "00000000000000000000000000000000");
                new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);
                var module = launcher.LauncherService.ProductModuleMapping.Values.Single();

                tile.InstallProductCommand.Execute(null);

                // The More Info button appears once the install error has been reported.
                Assert.True(Wait.Until(() => tile.MoreInfoButtonVisibility, 60000));
                // After the failure, the tile falls back to Install and stops processing.
                Assert.True(Wait.Until(() => tile.ProductInteractionViewModel.CommandStatus == OperationStatusEnum.Install && !tile.ProductInteractionViewModel.IsProcessing));
                Assert.True(tile.ErrorOccurred);
                // The bad download is fetched once more before it is given up.
                Assert.Equal(2, launcher.Server.Server.Requests.Count(x => x.RawUrl.EndsWith("LoginService-1.38.0.0.msi")));
                Assert.Null(new InstallStatusService().GetInstalledProductVersion(module.UpgradeCode));
            }
        }

        [Fact]
        public void Tile_OtherVersions_OfAProductWithoutReleasesInItsChannels_ListsNone()
        {
            using (var launcher = new LauncherHarness())
            {
                // Beta updates are off, so beta releases are left out of the product's list.
                launcher.Server.EditData(data => { foreach (var release in data["releases"]) release["channel"] = "beta"; });
                // Sign-in reads the edited data, so the product is listed with no releases in the
                // channels that are allowed.
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);
                Assert.Empty(tile.InstallationStatus.Product.Releases);

                // As the tile's other-versions item builds the dialog's content.
                var versions = new ProductVersionsViewModel(launcher.Locator(), tile.InstallationStatus, launcher.LauncherService.ProductModuleMapping.Values.Single(), tile.ProductInteractionViewModel);
                // RefreshData builds the latest item and the version list; with no releases, both
                // stay empty.
                versions.RefreshData();

                Assert.Null(versions.LatestVersionItemViewModel);
                Assert.Empty(versions.ProductVersionItemViewModels);
            }
        }

        [Fact]
        public void Tile_ConnectionLostWhileDownloading_CancelsTheDownloadAndShowsTheError()
        {
            using (var launcher = new LauncherHarness())
            {
                new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);
                var interaction = tile.ProductInteractionViewModel;
                var module = launcher.LauncherService.ProductModuleMapping.Values.Single();
                // Hooked in before the install starts, so that it sees the first download progress
                // event.
                var connectionLoss = new ConnectionLossAtFirstDownloadProgress(launcher.EventAggregator, interaction);

                tile.InstallProductCommand.Execute(null);

                // Waits for either outcome, so a connection loss that never happens fails on the
                // assertions below rather than only on a timeout.
                Assert.True(Wait.Until(() => tile.ErrorOccurred || interaction.CommandStatus == OperationStatusEnum.Open, 60000));
                Assert.True(connectionLoss.Happened);
                Assert.True(tile.ErrorOccurred);
                Assert.Null(new InstallStatusService().GetInstalledProductVersion(module.UpgradeCode));
            }
        }

        [Fact]
        public void Tile_InstallOfAProductWithNoRelease_ShowsTheErrorAndEndsTheOperation()
        {
            using (var launcher = new LauncherHarness())
            {
                // Clearing the JArray leaves the product with no release to install.
                launcher.Server.EditData(data => ((JArray)data["releases"]).Clear());
                new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);

                tile.InstallProductCommand.Execute(null);

                Assert.True(Wait.Until(() => tile.ErrorOccurred, 30000));
                // The operation must still end, with the status back at Install and processing
                // cleared.
                Assert.True(Wait.Until(() => tile.ProductInteractionViewModel.CommandStatus == OperationStatusEnum.Install && !tile.ProductInteractionViewModel.IsProcessing));
            }
        }

        /// <summary>
        /// Calls the handler that the view model attached to the network check, as the check calls it when the
        /// connection drops, at the first download progress of the product.
        /// </summary>
        private sealed class ConnectionLossAtFirstDownloadProgress : IHandle<InstallProgressEvent>
        {
            /// <summary>
            /// The handler that the interaction view model added to NetworkCheck, kept so it can be
            /// called directly.
            /// </summary>
            private readonly Action<bool> _connectionStatusChanged;

            public ConnectionLossAtFirstDownloadProgress(IEventAggregator eventAggregator, object subscriber)
            {
                // Reads the private delegate behind NetworkCheck's ConnectionStatusChanged from
                // the singleton; it can hold several handlers.
                var handlers = (Action<bool>)typeof(NetworkCheck).GetField(nameof(NetworkCheck.ConnectionStatusChanged), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(NetworkCheck.Instance);
                // GetInvocationList splits the delegate into its handlers, and Single picks the
                // one whose Target is the subscriber; it throws if there are none or more than
                // one.
                _connectionStatusChanged = (Action<bool>)handlers.GetInvocationList().Single(x => x.Target == subscriber);
                // Subscribing is what routes InstallProgressEvent messages to HandleAsync.
                eventAggregator.Subscribe(this);
            }

            public bool Happened { get; private set; }

            public Task HandleAsync(InstallProgressEvent message, CancellationToken cancellationToken)
            {
                // Only the first "Download" progress message triggers the loss; later ones and
                // other messages pass through untouched.
                if (!Happened && message.Message == "Download")
                {
                    Happened = true;
                    // Passing false reports the connection as lost; only this one handler is
                    // called, so no other NetworkCheck subscriber is notified.
                    _connectionStatusChanged(false);
                }

                return Task.CompletedTask;
            }
        }
    }
}
