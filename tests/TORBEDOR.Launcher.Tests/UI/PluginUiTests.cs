using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Caliburn.Micro;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.PluginsKitsUpdate;
using TORBEDOR.Launcher.Tests.WpfCommon;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Launcher.UI.ViewModels.Plugin;
using TORBEDOR.Launcher.UI.ViewModels.ProductDetails;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// A plug-in's jobs from its row on the installed product's details page (PluginItemViewModel).
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class PluginUiTests
    {
        [Fact]
        public void PluginItem_WithoutLicence_ShowsInvalid_InstallsDisablesEnablesUninstalls_ListsWithoutTheLicenceServer()
        {
            using (var launcher = new LauncherHarness())
            {
                var writable = launcher.Workspace.Combine("Writable");
                launcher.Server.AddPackageFile("1.38.0.0", "Login.Service.exe.config", Encoding.UTF8.GetBytes(
                    $"<configuration><appSettings><add key=\"WritablePath\" value=\"{writable}\" /></appSettings></configuration>"));
                // The product's Plugins folder, which its package lays down (PluginConfigManager reads it).
                launcher.Server.AddPackageFile("1.38.0.0", "Plugins/readme.txt", Encoding.UTF8.GetBytes("plug-ins"));
                // Another plug-in, recorded in the config before this one.
                launcher.Server.AddPackageFile("1.38.0.0", "Plugins/Aaa/metadata.xml", Encoding.UTF8.GetBytes(Workspace.Metadata("Aaa", "1.0")));
                launcher.AddPlugin("Audit Plug-in", "AuditPlugin", "1.2.0");
                var details = InstallAndOpenDetails(launcher);
                var plugin = Assert.Single(details.PluginItemViewModels);
                Assert.Equal(OperationStatusEnum.Install, plugin.CommandStatus);
                // The stand-in's account holds no licence: the row is Invalid and its licence error button is enabled,
                // and the plug-in's details show no validity.
                Assert.Equal(ActivationStatus.Invalid, plugin.ActivationStatus);
                Assert.True(plugin.CanShowLicenseErrorDialog);
                var pluginDetails = new PluginDetailsViewModel(launcher.Locator(), plugin.Plugin);
                Assert.Equal(new[] { "InValid", "Never" }, new[] { pluginDetails.Status, pluginDetails.ValidTo });
                var configXml = Path.Combine(writable, "Plugins", "config.xml");

                plugin.CommandList.Single(x => x.Identifier == "Install").Command.Execute(null);
                Assert.True(Wait.Until(() => plugin.CommandStatus == OperationStatusEnum.Custom && !plugin.IsProcessing, 30000));
                var metadata = launcher.Workspace.Combine("Programs", "Meldanix RPA Login Service", "Plugins", "AuditPlugin", "metadata.xml");
                Assert.True(File.Exists(metadata));
                plugin.DisableCommand.Execute(null);
                Assert.Equal("false", Enabled(configXml));
                // Shown again (the list is rebuilt, the other plug-in's metadata now broken), the disabled plug-in is
                // offered Enable, not Disable.
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(metadata)), "Aaa", "metadata.xml"), "<metadata>");
                details.RefreshPluginList();
                plugin = Assert.Single(details.PluginItemViewModels);
                Assert.False(plugin.PluginIsEnabled);
                Assert.True(plugin.ContextItemProductEnabledVisibility);
                Assert.False(plugin.ContextItemProductDisabledVisibility);
                plugin.EnableCommand.Execute(null);
                Assert.Equal("true", Enabled(configXml));
                // A newer release, listed after the installed one: read with the licence data again (as the update
                // check does), it is offered as the plug-in's update.
                launcher.AddPlugin("Audit Plug-in", "AuditPlugin", "1.3.0");
                launcher.LauncherService.SetModuleAndProductMapping();
                details.RefreshPluginList();
                plugin = Assert.Single(details.PluginItemViewModels);
                Assert.Equal(OperationStatusEnum.Update, plugin.CommandStatus);

                plugin.UninstallCommand.Execute(null);
                Assert.True(Wait.Until(() => !File.Exists(metadata)));
                // The list rebuilt after the uninstall (its rows read the licences again), not the row that uninstalled.
                Assert.True(Wait.Until(() => details.PluginItemViewModels.SingleOrDefault() is PluginItemViewModel row && row != plugin
                                             && row.CommandStatus == OperationStatusEnum.Install));

                // With the licence server gone, the list is still built and its row is Invalid.
                launcher.Server.Server.Dispose();
                details.RefreshPluginList();
                Assert.Equal(ActivationStatus.Invalid, Assert.Single(details.PluginItemViewModels).ActivationStatus);
            }
        }

        [Fact]
        public void PluginItem_InstallOfABadChecksumOrACorruptPackage_ShowsTheErrorNotTheSuccess_EndsTheOperation()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.AddPlugin("Audit Plug-in", "AuditPlugin", "1.2.0");
                // The release's zip is no zip, and the licence data lists the real zip's checksum: the download is
                // refused after its retry.
                var zip = Path.Combine(launcher.Server.DataFolder, "files", "AuditPlugin", "1.2.0", "AuditPlugin_1.2.0.zip");
                File.WriteAllText(zip, "not a zip");
                var notifications = new Collector<NotificationEvent>(launcher.EventAggregator);
                var snackbars = new Collector<SnackbarEvent>(launcher.EventAggregator);
                var plugin = Assert.Single(InstallAndOpenDetails(launcher).PluginItemViewModels);

                plugin.CommandList.Single(x => x.Identifier == "Install").Command.Execute(null);

                Assert.True(Wait.Until(() => notifications.Messages.Any(x => x.Icon == NotifyIconEnum.Error), 30000));
                Assert.True(Wait.Until(() => !plugin.IsProcessing));
                Assert.Equal(OperationStatusEnum.Install, plugin.CommandStatus);

                // With the zip's checksum listed, the download passes and the extraction fails.
                launcher.Server.EditData(data =>
                {
                    var file = data["releases"].Single(x => (string)x["version"] == "1.2.0")["files"][0];
                    file["size"] = new FileInfo(zip).Length;
                    file["checksum"] = LicenseServerFixture.Checksum(zip);
                });
                plugin.CommandList.Single(x => x.Identifier == "Install").Command.Execute(null);

                Assert.True(Wait.Until(() => notifications.Messages.Count(x => x.Icon == NotifyIconEnum.Error) == 2, 30000));
                Assert.All(notifications.Messages.Where(x => x.Icon == NotifyIconEnum.Error),
                    x => Assert.Equal($"{plugin.PluginTitle} installation failed.", x.Message));
                Assert.True(Wait.Until(() => !plugin.IsProcessing));
                Assert.DoesNotContain(snackbars.Messages, x => x.Message.EndsWith("installed"));
            }
        }

        [Fact]
        public void Details_WithBetaUpdatesOff_ListsATestingOnlyPlugin_OpensNoMissingHelpPage_KeepsTheProgressMenuWhileProcessing()
        {
            using (var launcher = new LauncherHarness())
            {
                launcher.AddPlugin("Audit Plug-in", "AuditPlugin", "1.2.0");
                launcher.Server.EditData(data => data["releases"].Single(x => (string)x["version"] == "1.2.0")["channel"] = "testing");
                var details = InstallAndOpenDetails(launcher);
                Assert.Null(details.PluginItemViewModels.Single().Plugin.PluginVersion);
                // The product's releases name no help desk page: its link opens nothing.
                details.HelpDeskCommand.Execute(null);

                // The product's status as its interaction reports it when checked during an operation: the menu
                // stays as it is during the operation.
                Assert.True(Wait.Until(() => details.ContextProductInstalledVisibility && details.ContextProductOtherVersionsVisibility));
                launcher.EventAggregator.PublishOnUIThreadAsync(new ProductEvent(true, OperationStatusEnum.Open, details.InstallationStatus));
                Assert.True(Wait.Until(() => !details.ContextProductInstalledVisibility));
                Assert.False(details.ContextProductOtherVersionsVisibility);
            }
        }

        /// <summary>
        /// Installs the product from its tile and opens its details page, once the page has listed its plug-in.
        /// </summary>
        private static ProductDetailsViewModel InstallAndOpenDetails(LauncherHarness launcher)
        {
            new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
            var tile = (InstallableItemViewModel)Assert.Single(launcher.SignIn().ProductItemViewModels);
            tile.InstallProductCommand.Execute(null);
            Assert.True(Wait.Until(() => tile.ProductInteractionViewModel.CommandStatus == OperationStatusEnum.Open && !tile.ProductInteractionViewModel.IsProcessing, 60000));
            tile.OpenDetailsCommand.Execute(null);
            var details = Assert.IsType<ProductDetailsViewModel>(launcher.Shell.ActiveItem);
            Assert.True(Wait.Until(() => details.PluginItemViewModels.Count == 1));
            return details;
        }

        private static string Enabled(string configXml)
        {
            return XDocument.Load(configXml).Descendants("plugin").SingleOrDefault(x => (string)x.Attribute("directory") == "AuditPlugin")?.Element("enabled")?.Value;
        }
    }
}
