/*
 * Drives PluginService over products and components installed with MsiUtil into a Workspace, and
 * PluginConfigManager over plug-in folders written directly, checking both the files on disk and
 * config.xml. The service tests install a package, install or uninstall through the service, and
 * then check folders, install status and progress. The manager tests build a Plugins folder with
 * good and broken metadata.xml files and read config.xml back through Enabled. Those manager tests
 * need no AppDataScope because they work only inside the workspace folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.License.Api.Data;
using TORBEDOR.PluginAssembly;
using Xunit;
using File = System.IO.File;

namespace TORBEDOR.Launcher.Tests.PluginsKitsUpdate
{
    /// <summary>
    /// Plug-ins of an installed product, through PluginService as TORBEDOR.Launcher.UI's PluginItemViewModel creates and calls it
    /// (with the LoginService module), and PluginConfigManager behind it.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class PluginTests
    {
        [Fact]
        public async Task Component_Uninstalled_ThroughTheWindowsInstaller()
        {
            using (new AppDataScope())
            using (var workspace = new Workspace())
            {
                // A fresh upgrade code lets InstallStatusService tell afterwards whether this
                // component alone is still registered.
                var upgradeCode = Guid.NewGuid();
                var installDir = workspace.Combine("Programs", "Audit Component");
                new MsiUtil(workspace.WritePackage("component.msi", "Audit Component", "2.0.1", upgradeCode, new Dictionary<string, string> { ["bin/component.dll"] = "component" }), true, null)
                    .InstallMsi(installDir);
                // as LauncherService.GetProductComponents lists it
                var component = new Plugin { Name = "Audit Component", Description = "2.0.1", IsComponent = true, InstallLocation = installDir };
                var progress = new List<byte>();

                var service = new PluginService(component, Workspace.LoginServiceModule(), CancellationToken.None);
                // For a component, the installation path is the given InstallLocation.
                Assert.Equal(installDir, service.InstallationPath);
                // UninstallPlugin returns false here even though the removal succeeds, as the
                // checks below on the folder and the installer registration show.
                Assert.False(await service.UninstallPlugin((message, value, busy) => progress.Add(value)));

                Assert.False(Directory.Exists(installDir));
                Assert.False(new InstallStatusService().IsInstalled(upgradeCode, out _));
                Assert.Equal(100, progress.Last());
            }
        }

        [Fact]
        public async Task RegisteredPlugin_InstallReportsItsResult_OwnFolderFoundBesideLongerNameAndBrokenFolder()
        {
            using (new AppDataScope())
            using (var workspace = new Workspace())
            {
                var plugins = workspace.Combine("Programs", Workspace.ProductName, "Plugins");
                // The product goes into the parent of the Plugins path used below.
                new MsiUtil(workspace.WritePackage("product.msi", Workspace.ProductName, "4.0.0.0", Guid.NewGuid()), true, null).InstallMsi(Path.GetDirectoryName(plugins));
                var plugin = new Plugin { Name = "Audit Plug-in" };
                var service = new PluginService(plugin, Workspace.LoginServiceModule(), CancellationToken.None);

                // WritePluginZip packs folder AuditPlugin with name Audit Plug-in and version
                // 1.0.0; installing it reports true.
                Assert.True(await service.InstallPlugin(new FileInfo(Workspace.WritePluginZip(workspace.Combine("audit.zip"), "AuditPlugin", "Audit Plug-in", "1.0.0"))));
                File.WriteAllText(workspace.Combine("broken.zip"), "not a zip");
                // A file that is not a zip makes InstallPlugin throw InvalidDataException rather
                // than return false.
                await Assert.ThrowsAsync<InvalidDataException>(() => service.InstallPlugin(new FileInfo(workspace.Combine("broken.zip"))));

                // the folder listed first holds a plug-in whose name holds this one's; one more holds broken metadata
                Directory.CreateDirectory(Path.Combine(plugins, "AuditPluginExtended"));
                Directory.CreateDirectory(Path.Combine(plugins, "Broken"));
                File.WriteAllText(Path.Combine(plugins, "Broken", "metadata.xml"), "<metadata>");
                // Leaving out Broken leaves two folders; metadata is then given by position rather
                // than by folder name, so the outcome does not depend on listing order.
                var folders = Directory.GetDirectories(plugins).Where(x => !x.EndsWith("Broken")).ToArray();
                File.WriteAllText(Path.Combine(folders[0], "metadata.xml"), Workspace.Metadata("Audit Plug-in Extended", "1.0.0"));
                File.WriteAllText(Path.Combine(folders[1], "metadata.xml"), Workspace.Metadata("Audit Plug-in", "1.0.0"));
                // A new service searches the folders again and must choose folders[1], whose name
                // matches exactly, passing over the longer name and the unreadable metadata.
                service = new PluginService(plugin, Workspace.LoginServiceModule(), CancellationToken.None);
                Assert.Equal(folders[1], service.InstallationPath);

                // uninstalled, it doesn't take the longer name's folder for its own
                Assert.False(await service.UninstallPlugin(null));
                // Only the plug-in's own folder is removed; folders[0] and Broken remain.
                Assert.Equal(new[] { folders[0] }, Directory.GetDirectories(plugins).Where(x => !x.EndsWith("Broken")));
            }
        }

        [Fact]
        public void PluginConfig_BadMetadata_LeftOutOfConfigXmlOrRecordedThereAsException()
        {
            using (var workspace = new Workspace())
            {
                var configXml = workspace.Combine("config.xml");
                // Three folders: valid metadata, metadata without a version, and XML cut off in
                // the middle of an element.
                ExtractPlugin(workspace, "Good", Workspace.Metadata("Good", "1.0"));
                ExtractPlugin(workspace, "NoVersion", Workspace.Metadata("NoVersion", null));
                ExtractPlugin(workspace, "NoXml", "<metadata><version>1.0");

                // Building the manager scans Plugins and writes config.xml into the workspace
                // root, which Enabled then reads.
                var manager = new PluginConfigManager(workspace.Combine("Plugins"), workspace.Root);

                Assert.Equal("true", Enabled(configXml, "Good"));
                foreach (var name in new[] { "NoVersion", "NoXml" })
                {
                    Assert.Null(Enabled(configXml, name));
                    // Invalid plug-ins still appear in InstalledPlugins, marked InvalidMetadata
                    // and disabled.
                    Assert.Equal(PluginLoadStatus.InvalidMetadata, manager.InstalledPlugins[name].Status.LoadStatus);
                    Assert.False(manager.InstalledPlugins[name].Config.IsEnabled);
                }

                // metadata broken after the plug-in was recorded: its entry keeps the error
                File.WriteAllText(workspace.Combine("Plugins", "Good", "metadata.xml"), "<metadata>");
                // A new manager reads again the now unreadable metadata of a plug-in already
                // recorded in config.xml.
                manager = new PluginConfigManager(workspace.Combine("Plugins"), workspace.Root);

                Assert.Equal(PluginLoadStatus.InvalidMetadata, manager.InstalledPlugins["Good"].Status.LoadStatus);
                var entry = XDocument.Load(configXml).Descendants("plugin").Single(x => (string)x.Attribute("directory") == "Good");
                // The entry records the parse error in an exception element whose type is the full
                // name of XmlException.
                Assert.Equal(typeof(XmlException).FullName, entry.Element("exception").Element("type").Value);

                // read again while still broken: one error entry, and the plug-in can still be switched off
                manager = new PluginConfigManager(workspace.Combine("Plugins"), workspace.Root);
                entry = XDocument.Load(configXml).Descendants("plugin").Single(x => (string)x.Attribute("directory") == "Good");
                // Reading again while it is still broken keeps a single exception element rather
                // than adding a second.
                Assert.Single(entry.Elements("exception"));
                // SetPluginEnabled still writes enabled false into the entry that carries the
                // error.
                manager.SetPluginEnabled("Good", false);
                Assert.Equal("false", Enabled(configXml, "Good"));
            }
        }

        /// <summary>
        /// Runs once with no config.xml (null) and once with a truncated one.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<configuration><plugins>")]
        public void PluginConfig_MissingOrUnreadableConfigXml_IsRebuiltFromMetadata(string configXmlContent)
        {
            using (var workspace = new Workspace())
            {
                ExtractPlugin(workspace, "Manual", Workspace.Metadata("Manual", "2.0", true));
                var configXml = workspace.Combine("config.xml");
                if (configXmlContent != null)
                {
                    File.WriteAllText(configXml, configXmlContent);
                }

                var manager = new PluginConfigManager(workspace.Combine("Plugins"), workspace.Root);
                // With true as the third Metadata argument, the rebuilt entry comes out disabled.
                Assert.Equal("false", Enabled(configXml, "Manual"));

                manager.SetPluginEnabled("Manual", true);
                // A second manager reading the file sees the switch, so SetPluginEnabled has
                // stored it.
                Assert.True(new PluginConfigManager(workspace.Combine("Plugins"), workspace.Root).InstalledPlugins["Manual"].Config.IsEnabled);
            }
        }

        /// <summary>
        /// Creates a plug-in folder under the workspace's Plugins holding only metadata.xml with
        /// the given text, valid or not.
        /// </summary>
        private static void ExtractPlugin(Workspace workspace, string directory, string metadata)
        {
            Directory.CreateDirectory(workspace.Combine("Plugins", directory));
            File.WriteAllText(workspace.Combine("Plugins", directory, "metadata.xml"), metadata);
        }

        /// <summary>
        /// The enabled value of the plug-in's entry in config.xml, or null when it has none.
        /// </summary>
        private static string Enabled(string configXml, string directory)
        {
            // Descendants finds plugin elements at any depth; a missing entry or a missing enabled
            // element gives null through the null-conditionals.
            return XDocument.Load(configXml).Descendants("plugin")
                .FirstOrDefault(x => (string)x.Attribute("directory") == directory)?.Element("enabled")?.Value;
        }
    }
}
