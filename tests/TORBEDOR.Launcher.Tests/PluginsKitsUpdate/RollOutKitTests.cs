/*
 * Builds roll-out kits end to end from files laid in the launcher's temp RollOutKit folder.
 * Download writes a product package (plain text or zip) and a plug-in zip there and returns the
 * two kit items, and Environment supplies the database target. Each test initialises an MSI or
 * archive kit service with both, calls Create, then extracts and inspects the resulting zip. The
 * constructor and Dispose both clear the RollOutKit temp folder, so each test sees only the files
 * its own Download call writes. The cancel test also uses a subclass that cancels after Prepare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Util;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Security;
using Xunit;
using File = System.IO.File;

namespace TORBEDOR.Launcher.Tests.PluginsKitsUpdate
{
    /// <summary>
    /// Roll-out kits as TORBEDOR.Launcher.UI's DownloadViewModel builds them: the downloads of a product and one plug-in lie in the
    /// launcher's temp RollOutKit folder, the kit service is initialised with one item each and creates the kit.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class RollOutKitTests : IDisposable
    {
        /// <summary>
        /// The temp folder that Download's release folders are requested under; it depends only on
        /// the temp path, so it is computed once for all tests.
        /// </summary>
        private static readonly string KitDownloads = Path.Combine(TempFiles.GetTempFolderPath(), "RollOutKit");

        public RollOutKitTests()
        {
            // Recursive delete before each test, so files left by an earlier test or an aborted
            // run are not there when this test's kit is made.
            TempFiles.DeleteTempDirectory(KitDownloads, true);
        }

        public void Dispose()
        {
            // Cleared again after the test; xUnit calls Dispose on the test instance even when an
            // assertion failed.
            TempFiles.DeleteTempDirectory(KitDownloads, true);
        }

        [Fact]
        public async Task MsiKit_ProductWithPlugin_ArchiveHoldsPackagePluginModuleAndConfiguration()
        {
            // Fresh application data and a private workspace root; the usings dispose the
            // workspace first, then the app data.
            using (new AppDataScope())
            using (var workspace = new Workspace())
            {
                // Non-null package content makes Download write the product file as plain text
                // "package", which the assertion below reads back unchanged from the kit.
                var items = Download("1.37.6.1", ".msi", "package");
                var downloadFolder = workspace.Combine("Downloads", "RollOutKit");
                // The installation path lies under the workspace, while the kit itself is written
                // into the download folder given to Initialize.
                IRollOutKitService kit = new RollOutKitServiceMsi(workspace.Combine("Install"));
                kit.Initialize(downloadFolder, items, Environment());

                Assert.True(await kit.Create());

                // The MSI service names its kit RollOutKitInstaller.zip; Extract unpacks it into a
                // sibling folder ending in ".extracted".
                var kitContent = Workspace.Extract(Path.Combine(downloadFolder, "RollOutKitInstaller.zip"));
                var productFolder = Path.Combine(kitContent, "TORBEDOR Login Service");
                Assert.Equal("package", File.ReadAllText(Path.Combine(productFolder, $"{Workspace.ProductName}_1.37.6.1.msi")));
                // The plug-in must lie unpacked in the product's Plugins folder, and its
                // downloaded zip must not be copied along.
                Assert.True(File.Exists(Path.Combine(productFolder, "Plugins", "AuditPlugin", "metadata.xml")));
                Assert.False(File.Exists(Path.Combine(productFolder, "Plugins", "AuditPlugin_1.2.0.zip")));
                // The launcher module and the crypt library go into the kit's Modules folder,
                // beside the product folder rather than inside it.
                Assert.True(File.Exists(Path.Combine(kitContent, "Modules", "AM.Launcher.Package.LoginService.dll")));
                Assert.True(File.Exists(Path.Combine(kitContent, "Modules", "TORBEDOR.Core.Crypt.dll")));
                var configuration = XDocument.Load(Path.Combine(kitContent, "RollOutKitConfiguration.xml"));
                // Single throws unless exactly one RollOutKitItemData carries the product's name,
                // so the plug-in item's entry must not carry it too.
                var product = configuration.Descendants("RollOutKitItemData").Single(x => x.Element("ProductName").Value == Workspace.ProductName);
                Assert.Equal("LICENSE-KEY", product.Element("LicenseKey").Value);
                Assert.Equal("1.37.6.1", product.Element("ReleaseVersion").Value);
                // "TestDb" is the Database set by Environment() below.
                Assert.Equal("TestDb", configuration.Descendants("Database").Single().Value);
                // The service's temp working folder inside the download folder must be gone after
                // a successful Create.
                Assert.False(Directory.Exists(Path.Combine(downloadFolder, "temp")));
            }
        }

        [Fact]
        public async Task ArchiveKit_ProductWithPlugin_ExtractedAndConfiguredInArchive()
        {
            using (new AppDataScope())
            using (var workspace = new Workspace())
            {
                // Null package content makes Download write a zip holding the service executable
                // and its config instead, which the archive kit unpacks.
                var items = Download("1.37.6.1", ".zip", null);
                var downloadFolder = workspace.Combine("Downloads", "RollOutKit");
                IRollOutKitService kit = new RollOutKitServiceArchive(workspace.Combine("Install"));
                kit.Initialize(downloadFolder, items, Environment());

                Assert.True(await kit.Create());

                // The archive kit is RollOutKitArchive.zip, and its top folder is named after the
                // product, unlike the MSI kit's fixed folder name.
                var productFolder = Path.Combine(Workspace.Extract(Path.Combine(downloadFolder, "RollOutKitArchive.zip")), Workspace.ProductName);
                Assert.Equal("program", File.ReadAllText(Path.Combine(productFolder, "Service", "AM.LoginService.Host.exe")));
                Assert.True(File.Exists(Path.Combine(productFolder, "Plugins", "AuditPlugin", "metadata.xml")));
                var config = XDocument.Load(Path.Combine(productFolder, "Service", "AM.LoginService.Host.exe.config"));
                // The licence key lands as a licenseKey appSetting; the config Download wrote had
                // an empty appSettings element.
                Assert.Equal("LICENSE-KEY", config.Descendants("add").Single(x => (string)x.Attribute("key") == "licenseKey").Attribute("value").Value);
                // The XXX connection string Download wrote must be replaced by one starting with
                // "ENC:".
                Assert.StartsWith("ENC:", config.Descendants("add").Single(x => (string)x.Attribute("name") == "LoginServiceDB").Attribute("connectionString").Value);
                Assert.False(Directory.Exists(Path.Combine(downloadFolder, "temp")));
            }
        }

        [Fact]
        public async Task Kit_CancelledMidway_LeavesNothingBehind()
        {
            using (new AppDataScope())
            using (var workspace = new Workspace())
            {
                var items = Download("3.36.0.0", ".zip", null);
                var downloadFolder = workspace.Combine("Downloads", "RollOutKit");
                IRollOutKitService kit = new RollOutKitServiceArchive(workspace.Combine("Install"));
                kit.Initialize(downloadFolder, items, Environment());

                // cancelled while the first download is taken into the kit
                Assert.False(await kit.Create((message, progress, busy) => kit.Cancel()));
                // After the cancelled Create the temp working folder is removed with Cleanup; then
                // the download folder must hold neither a partial kit nor the temp folder.
                kit.Cleanup(Path.Combine(downloadFolder, "temp"));

                // GetFileSystemEntries throws if the folder does not exist, so this also requires
                // that the download folder itself is kept.
                Assert.Empty(Directory.GetFileSystemEntries(downloadFolder));

                // cancelled while the kit is prepared: no kit, not reported as made
                kit = new CancelledWhilePrepared(workspace.Combine("Install"));
                // Download runs again to lay the files once more and to give the new service its
                // own items.
                kit.Initialize(downloadFolder, Download("3.36.0.0", ".zip", null), Environment());
                Assert.False(await kit.Create());
                Assert.False(File.Exists(Path.Combine(downloadFolder, "RollOutKitArchive.zip")));
            }
        }

        /// <summary>
        /// The user's cancel, as it comes while the kit is prepared.
        /// </summary>
        private sealed class CancelledWhilePrepared : RollOutKitServiceArchive
        {
            /// <summary>
            /// Only passes the installation path on; all behaviour but Prepare is the archive
            /// service's.
            /// </summary>
            public CancelledWhilePrepared(string installationPath)
                : base(installationPath)
            {
            }

            protected override void Prepare()
            {
                base.Prepare();
                // The cancel is set once the base preparation has returned; the test expects
                // Create then to report false and leave no RollOutKitArchive.zip.
                Cancel();
            }
        }

        /// <summary>
        /// Lays the downloads where the download step puts them (&lt;temp&gt;/RollOutKit/&lt;name&gt;/&lt;name&gt;_&lt;version&gt;/) and
        /// returns the kit items TORBEDOR.Launcher.UI builds: the product, and the plug-in with the product's version as parent version.
        /// </summary>
        private static List<RollOutKitItem> Download(string version, string productExtension, string packageContent)
        {
            var productFile = $"{Workspace.ProductName}_{version}{productExtension}";
            // The release folder is <temp>/RollOutKit/<ProductName>/<ProductName>_<version>/, as
            // the download step lays it.
            var productFolder = TempFiles.GetTempReleaseFolder("RollOutKit", Workspace.ProductName, $"{Workspace.ProductName}_{version}");
            if (packageContent != null)
            {
                File.WriteAllText(Path.Combine(productFolder, productFile), packageContent);
            }
            else
            {
                // Entry paths use forward slashes; WriteZip stages them in a sibling folder, zips
                // that folder and deletes it.
                Workspace.WriteZip(Path.Combine(productFolder, productFile), new Dictionary<string, string>
                {
                    ["Service/AM.LoginService.Host.exe"] = "program",
                    ["Service/AM.LoginService.Host.exe.config"] = "<configuration><appSettings /><connectionStrings><add name=\"LoginServiceDB\" connectionString=\"Data Source=XXX;Initial Catalog=XXX;User ID=XXX;password=XXX\" /></connectionStrings></configuration>"
                });
            }

            // The plug-in's folder uses the display name with a space, while its zip and inner
            // folder use "AuditPlugin", the name the kit's Plugins folder is expected to show.
            var pluginFolder = TempFiles.GetTempReleaseFolder("RollOutKit", "Audit Plugin", "Audit Plugin_1.2.0");
            Workspace.WritePluginZip(Path.Combine(pluginFolder, "AuditPlugin_1.2.0.zip"), "AuditPlugin", "Audit Plugin", "1.2.0");

            // The module is loaded from the Modules folder beside the Logic assembly, so these
            // tests need that DLL present in the build output.
            var module = Workspace.LoginServiceModule();
            var product = new Product
            {
                Id = Guid.NewGuid(),
                Name = Workspace.ProductName,
                Releases = new ObservableCollection<Release> { new Release { Version = Version.Parse(version), DownloadUris = { new License.Api.Data.File { Name = productFile } } } }
            };
            var plugin = new Plugin
            {
                Name = "Audit Plugin",
                PluginVersion = new Version(1, 2, 0),
                Releases = new ObservableCollection<Release> { new Release { Version = new Version(1, 2, 0), DownloadUris = { new License.Api.Data.File { Name = "AuditPlugin_1.2.0.zip" } } } }
            };
            return new List<RollOutKitItem>
            {
                new RollOutKitItem { Product = product, LauncherModule = module, ReleaseVersion = Version.Parse(version), LicenseKey = "LICENSE-KEY", Plugins = new List<Plugin> { plugin } },
                new RollOutKitItem { Product = plugin, LauncherModule = module, ReleaseVersion = plugin.PluginVersion, ParentVersion = Version.Parse(version) }
            };
        }

        private static EnvironmentData Environment()
        {
            // The password is stored already encrypted with CryptoHelper; "TestDb" is the value
            // the MSI test reads back from the kit configuration.
            return new EnvironmentData { Name = "Test", Server = "127.0.0.1", Port = 1433, Database = "TestDb", EnvironmentUser = "sa", Password = new CryptoHelper().Encrypt("dbPass") };
        }
    }
}
