/*
 * Drives the launcher's product jobs for the Login Service against the LicenseServer fixture. Each
 * test builds a Session, which enables the Development configuration section, adds product
 * executables for two releases to the fixture and creates the licence and launcher services.
 * SignIn logs in, composes the modules and picks the product and its module, which later calls use
 * to download, install, update or configure. Several tests edit the fixture's data or the
 * Development settings before SignIn to check release filtering, download failures and the
 * component code list. Decrypt and Secure are small helpers for reading an encrypted connection
 * string and passing the password.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TORBEDOR.Core.Crypt;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Provider;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.PluginsKitsUpdate;
using TORBEDOR.Launcher.Util;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using Xunit;
using File = System.IO.File;

namespace TORBEDOR.Launcher.Tests.Products
{
    /// <summary>
    /// The product jobs from LauncherService as the shell creates it (the licence service against the LicenseServer
    /// stand-in, the modules composed from Modules/ beside the Logic DLL), installing through the Windows Installer
    /// stand-in. The stand-in's default packages get the product executable laid where the product installs it, so
    /// that its configuration is found beside it.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class ProductJobsTests
    {
        /// <summary>
        /// The two releases the fixture serves by default; Session adds a product executable for
        /// each.
        /// </summary>
        private const string V137 = "1.37.6.1";
        private const string V138 = "1.38.0.0";

        [Fact]
        public void SignIn_ListsLoginServiceWithItsReleasesAndComponent()
        {
            using (var session = new Session())
            {
                session.SignIn();
                Assert.Equal(ModuleTypeEnum.Installable, session.Module.ModuleType);
                Assert.Equal(new[] { V137, V138 }, session.Product.Releases.Select(x => x.Version.ToString()).OrderBy(x => x));
                // TORBEDOR.Launcher.Activities' component is composed from Modules/ with the module, to be configured with the products listing it.
                Assert.Contains(((ProductServiceBase)session.Module).ComponentServices, x => x.ProductCode == new Guid("2d5b0eed-a36c-43b9-8ce7-d180358168d4"));
            }
        }

        [Theory]
        [InlineData(false, new[] { V137, V138 })]
        [InlineData(true, new[] { V137, V138, "1.39.0.0", "1.40.0.0" })]
        public void SignIn_ReleasesBelowLatestValidVersionLeftOut_BetaAndDevChannelsBySettings(bool channelsEnabled, string[] expected)
        {
            using (var session = new Session())
            {
                session.Server.EditData(data =>
                {
                    var releases = (JArray)data["releases"];
                    foreach (var release in new[] { ("1.36.0.0", "stable"), ("1.39.0.0", "beta"), ("1.40.0.0", "alpha") })
                    {
                        // Each added release is a deep copy of the first, so it keeps the same
                        // files and only version and channel differ.
                        var copy = (JObject)releases[0].DeepClone();
                        copy["version"] = release.Item1;
                        copy["channel"] = release.Item2;
                        releases.Add(copy);
                    }
                });
                // Both settings are switched together, so this theory does not tell which of them
                // lets which channel through.
                session.Development.UseDevChannelForProducts = channelsEnabled;
                new SettingsConfiguration().BetaUpdateEnabled = channelsEnabled;

                session.SignIn();
                Assert.Equal(expected, session.Product.Releases.Select(x => x.Version.ToString()).OrderBy(x => x));
            }
        }

        [Fact]
        public async Task InstallOlderRelease_UpdateAvailable_UpdateInstallsLatest()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var status = await session.Module.InstallProductAsync(session.Product, await session.Download(V137), session.InstallRoot);
                Assert.Equal(InstallationStatusEnum.InstalledButUpdateRecommended, status.Status);
                Assert.Equal(new Version(V137), status.InstalledVersion.Version);

                status = await session.Module.UpdateProductAsync(session.Product, await session.Download(V138), session.InstallRoot);
                Assert.Equal(InstallationStatusEnum.LatestVersionInstalled, status.Status);
                Assert.Equal(new Version(V138), status.InstalledVersion.Version);
            }
        }

        [Fact]
        public async Task Configure_WithoutLicenceKey_IsRefused()
        {
            using (var session = new Session())
            {
                session.SignIn();
                var status = await session.Module.InstallProductAsync(session.Product, await session.Download(V138), session.InstallRoot);
                // The config as the install wrote it, kept to show that the refused Configure
                // below changes nothing.
                var written = File.ReadAllText(Path.Combine(session.InstallDirectory, "Service", "AM.LoginService.Host.exe.config"));

                // The shell's path takes the key from the licence service; the stand-in's account holds no licence.
                session.Module.Configure(new Version(V138), new ModuleParameterProviderUi(status, session.LicenseService), ConfigurationModeEnum.Installer);
                // Unchanged file content is how the refusal shows; Configure is not expected to
                // throw.
                Assert.Equal(written, File.ReadAllText(Path.Combine(session.InstallDirectory, "Service", "AM.LoginService.Host.exe.config")));
            }
        }

        [Fact]
        public void ActivitiesComponent_ComposedWithTheModules_WritesTheWorkflowRobotConnectionString()
        {
            using (var session = new Session())
            {
                session.SignIn();
                // The component is found by its product code among the module's component
                // services; Single throws if it is missing or listed twice.
                var component = ((ProductServiceBase)session.Module).ComponentServices.Single(x => x.ProductCode == new Guid("2d5b0eed-a36c-43b9-8ce7-d180358168d4"));
                // The robot executable and its config are laid under the kit folder passed to the
                // provider below, with an empty Am.ConnectionString entry.
                var robot = session.Workspace.Combine("Kit", "Activities", "Activities 1.38.0", "TORBEDOR.WorkflowRobot.exe");
                Directory.CreateDirectory(Path.GetDirectoryName(robot));
                File.WriteAllText(robot, "robot");
                File.WriteAllText(robot + ".config", "<configuration><connectionStrings><add name=\"Am.ConnectionString\" connectionString=\"\" /></connectionStrings></configuration>");
                // Windows authentication, so no user or password is set on the environment.
                var environment = new EnvironmentData { Server = "sql.test", Database = "RpaDb", WindowsAuthentication = true };

                // An empty RollOutKitItem suffices here; the provider carries the install root,
                // the kit folder and the environment.
                component.Configure(new Version(V138), new ModuleParameterProviderRollOutKitArchive(session.InstallRoot, session.Workspace.Combine("Kit"), new RollOutKitItem(), environment), ConfigurationModeEnum.Standard);

                // OpenExeConfiguration takes the executable's path and reads the ".config" beside
                // it, which is why a file was written at the robot path too.
                var builder = Decrypt(ConfigurationManager.OpenExeConfiguration(robot).ConnectionStrings.ConnectionStrings["Am.ConnectionString"].ConnectionString);
                Assert.Equal(new object[] { "sql.test", "RpaDb", true }, new object[] { builder.DataSource, builder.InitialCatalog, builder.IntegratedSecurity });
            }
        }

        /// <summary>
        /// Cases: the first file's url points at a missing file; its checksum field is replaced; or
        /// no data is edited and a version the fixture does not list is requested.
        /// </summary>
        [Theory]
        [InlineData("url", "files/missing.msi", V137)]
        [InlineData("checksum", "00000000000000000000000000000000", V137)]
        [InlineData(null, null, "1.0.0.0")]
        public async Task Download_MissingOrCorruptFileOrUnknownVersion_Throws(string field, string value, string version)
        {
            using (var session = new Session())
            {
                if (field != null)
                {
                    session.Server.EditData(data => data["releases"][0]["files"][0][field] = value);
                }

                session.SignIn();

                await Assert.ThrowsAsync<LauncherServiceException>(() => session.Download(version));
            }
        }

        [Fact]
        public void ProductComponents_ReadFromTheCodeListSetting_NotForAModuleWithoutComponents_MissingListThrows()
        {
            using (var session = new Session())
            {
                var upgradeCode = Guid.NewGuid();
                Directory.CreateDirectory(Path.Combine(session.Server.DataFolder, "codes"));
                // A header row and one row mapping the component's code and release 1.37.6 to a
                // fresh upgrade code.
                File.WriteAllLines(Path.Combine(session.Server.DataFolder, "codes", "RPA_Components_ProductCodes.csv"),
                    new[] { "componentCode;releaseVersion;upgradeCode", $"2d5b0eed-a36c-43b9-8ce7-d180358168d4;1.37.6;{upgradeCode}" });
                session.Development.ComponentProductCodesUrl = session.Server.Server.BaseUrl + "codes/RPA_Components_ProductCodes.csv";
                session.SignIn();

                // The module yields no components and must not even fetch the code list: no
                // request to codes/ may appear.
                Assert.Empty(session.Launcher.GetProductComponents(session.Module));
                Assert.DoesNotContain(session.Server.Server.Requests, x => x.RawUrl.Contains("codes/"));
                // Reading the list gives exactly one entry, the row written above, with its
                // upgrade code.
                Assert.Equal(upgradeCode, Assert.Single(session.Launcher.GetComponentVersions()).UpgradeCode);
                session.Development.ComponentProductCodesUrl = session.Server.Server.BaseUrl + "codes/missing.csv";
                // Pointing the setting at a file the fixture does not have makes the read throw.
                Assert.Throws<RepoServiceException>(() => session.Launcher.GetComponentVersions());
            }
        }

        /// <summary>
        /// The connection string the configuration wrote: "ENC:" and the encrypted base64 of the plain text.
        /// </summary>
        private static SqlConnectionStringBuilder Decrypt(string written)
        {
            // The substring after it skips the four characters of "ENC:"; decryption yields base64
            // of the UTF-8 plain text, which is decoded and parsed.
            Assert.StartsWith("ENC:", written);
            return new SqlConnectionStringBuilder(Encoding.UTF8.GetString(Convert.FromBase64String(
                Encryption.Decrypt(written.Substring(4), "<connection-string-encryption-key>"))));
        }

        private static SecureString Secure(string text)
        {
            // Login takes the password as a SecureString, so it is built one character at a time.
            var secure = new SecureString();
            foreach (var character in text)
            {
                secure.AppendChar(character);
            }

            return secure;
        }

        /// <summary>
        /// Fresh application data (with the Development section), Windows Installer state and LicenseServer data;
        /// the launcher service created as the shell does.
        /// </summary>
        private sealed class Session : IDisposable
        {
            public Session()
            {
                // Property initialisers run before this body, so AppData, Workspace and Server
                // already exist here.
                Development = Workspace.EnableDevelopmentSection(AppData.ConfigurationDirectory);
                foreach (var release in new[] { V137, V138 })
                {
                    Server.AddProductExecutable(release);
                }

                // Clears the temp Products/Login Service folder, so each session starts without
                // downloads from earlier tests.
                TempFiles.DeleteTempDirectory(Path.Combine(TempFiles.GetTempFolderPath(), "Products", "Login Service"), true);
                LicenseService = Server.CreateService();
                Launcher = new LauncherService(LicenseService);
            }

            /// <summary>
            /// Created in this order: app data, workspace, then the fixture; Dispose releases them
            /// in reverse.
            /// </summary>
            public AppDataScope AppData { get; } = new AppDataScope();

            public Workspace Workspace { get; } = new Workspace();

            public LicenseServerFixture Server { get; } = new LicenseServerFixture();

            public DevelopmentConfiguration Development { get; }

            public ILicenseService LicenseService { get; }

            public LauncherService Launcher { get; }

            public Product Product { get; private set; }

            public ILauncherModule Module { get; private set; }

            /// <summary>
            /// Products install under the workspace, so Workspace.Dispose removes them with the
            /// rest.
            /// </summary>
            public string InstallRoot => Workspace.Combine("Programs");

            public string InstallDirectory => Path.Combine(InstallRoot, "Meldanix RPA Login Service");

            /// <summary>
            /// Signs in and composes the modules, as the shell does after its login event.
            /// </summary>
            public void SignIn()
            {
                // Login must succeed before InitializeModules, which fills ProductModuleMapping.
                Assert.True(Launcher.Login(LicenseServerFixture.Email, Secure(LicenseServerFixture.Password)));
                Launcher.InitializeModules();
                // Single throws unless exactly one composed product has "Login Service" as its
                // distribution package.
                Product = Launcher.ProductModuleMapping.Keys.Single(x => x.DistributionPackage == "Login Service");
                Module = Launcher.ProductModuleMapping[Product];
            }

            public Task<List<FileInfo>> Download(string version)
            {
                // Progress reports are ignored; files go under the "Products" temp folder as msi
                // type, with no cancellation.
                return Module.DownloadFiles(Product, new Version(version), (message, value, busy) => { }, ProductDownloadFileTypeEnum.msi, "Products", CancellationToken.None);
            }

            public void Dispose()
            {
                // Disposes in reverse order of creation: fixture, then workspace, then app data.
                Server.Dispose();
                Workspace.Dispose();
                AppData.Dispose();
            }
        }
    }
}
