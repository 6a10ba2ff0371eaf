/*
 * Each test runs inside its own AppDataScope, so every configuration class starts from an empty
 * configuration folder and nothing carries over between tests. The tests cover a remembered and
 * then forgotten login, proxy auto-detection, the optional Development section, saved environments
 * handed on to ModuleParameterProviderUi, and environments taken over from the older
 * EnvironmentsConfiguration.xml. The class joins AppDataCollection because the scope changes a
 * process-wide environment variable that the other launcher tests also use.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Provider;
using TORBEDOR.Launcher.Tests.PluginsKitsUpdate;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Security;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Logic
{
    /// <summary>
    /// The settings jobs: each value is written through TORBEDOR.Launcher.Logic's configuration classes as the screens do, then read
    /// back by a new instance from the configuration file.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class ConfigurationTests
    {
        [Fact]
        public void Login_RememberedThenForgotten_PasswordStoredEncrypted()
        {
            using (var appData = new AppDataScope())
            {
                // As the login screen stores a remembered sign-in ...
                var crypto = new CryptoHelper();
                // The instance is dropped at once, so its setters alone must store the values for
                // the separate instance below to see them.
                new LoginConfiguration { EmailAddress = "user@example.test", Password = crypto.Encrypt("S3cret!"), EmailIsRemembered = true };

                var read = new LoginConfiguration();
                Assert.Equal("user@example.test", read.EmailAddress);
                Assert.True(read.EmailIsRemembered);
                // Only ciphertext is stored, so the value read back must go through the same
                // CryptoHelper to give the original password.
                Assert.Equal("S3cret!", crypto.Decrypt(read.Password));
                // The plain password must not appear anywhere in LauncherConfiguration.config,
                // which shows that only the Encrypt output was written.
                Assert.DoesNotContain("S3cret!", File.ReadAllText(Path.Combine(appData.ConfigurationDirectory, "LauncherConfiguration.config")));

                // ... and as the top bar forgets it.
                new LoginConfiguration { Password = string.Empty, EmailIsRemembered = false };

                // Writing an empty password and clearing the flag must overwrite the remembered
                // values rather than leave the old ones behind.
                var forgotten = new LoginConfiguration();
                Assert.False(forgotten.EmailIsRemembered);
                Assert.Equal(string.Empty, forgotten.Password);
            }
        }

        [Fact]
        public void Proxy_AutoDetectWithoutSystemProxy_GivesNoProxyAndIgnoresAddress()
        {
            using (new AppDataScope())
            {
                // A new file defaults to auto-detect; the host has no system proxy, so requests go direct.
                Assert.True(new ProxyConfiguration().IsAutoDetect);
                // Address and port are saved while auto-detect stays on, so they must be ignored.
                new ProxyConfiguration { Address = "127.0.0.1", Port = "3128" };

                // With auto-detect on and no system proxy on the host, GetWebProxyIfConfigured
                // returns null and requests go direct.
                Assert.Null(new ProxyHelper().GetWebProxyIfConfigured());
            }
        }

        [Fact]
        public void Development_MissingSection_IsNotCreated_PresentSection_IsWrittenAndReadBack()
        {
            using (var appData = new AppDataScope())
            {
                // It is asked twice because reading a missing section must not add it; if it did,
                // the second instance would report it present.
                Assert.False(new DevelopmentConfiguration().SectionExists);
                Assert.False(new DevelopmentConfiguration().SectionExists);

                // A developer switches the section on by adding it to the launcher's file.
                var development = Workspace.EnableDevelopmentSection(appData.ConfigurationDirectory);
                // EnableDevelopmentSection returns an instance after adding the section, and its
                // flags start false until set.
                Assert.True(development.SectionExists);
                Assert.False(development.UseTestRepoForMainUpdates);
                // Each setter is expected to write at once, so the separate instance below sees
                // all three values.
                development.UseDevChannelForProducts = true;
                development.UseTestRepoForMainUpdates = true;
                development.TestRepoForMainUpdatesUrl = "http://127.0.0.1:8080/Launcher/";

                var read = new DevelopmentConfiguration();
                Assert.True(read.UseDevChannelForProducts);
                Assert.True(read.UseTestRepoForMainUpdates);
                Assert.Equal("http://127.0.0.1:8080/Launcher/", read.TestRepoForMainUpdatesUrl);
            }
        }

        [Fact]
        public void Environment_SavedOnSettingsScreen_IsHandedToModuleOnInstall()
        {
            using (new AppDataScope())
            {
                var crypto = new CryptoHelper();
                // Both environments get port 1433 and user dbUser from NewEnvironment; only Prod
                // is given an encrypted password.
                var test = NewEnvironment("Test", "127.0.0.1", "TestDb");
                var prod = NewEnvironment("Prod", "127.0.0.2", "ProdDb");
                prod.Password = crypto.Encrypt("dbPass");
                new EnvironmentConfiguration().SaveEnvironment(test, null);
                new EnvironmentConfiguration().SaveEnvironment(prod, null);
                // As the environment list does: the chosen one is flagged, then made the default.
                prod.Default = true;
                new EnvironmentConfiguration().MakeEnvironmentDefault(prod);

                var read = new EnvironmentConfiguration().LoadEnvironmentsData();
                // Names are sorted before comparing, so the test does not depend on the order in
                // which environments are stored.
                Assert.Equal(new[] { "Prod", "Test" }, read.Environments.Select(x => x.Name).OrderBy(x => x));
                // Single also proves that exactly one environment carries the Default flag after
                // the switch.
                Assert.Equal("Prod", read.Environments.Single(x => x.Default).Name);

                // The install path hands the default environment's connection details to the module.
                var provider = new ModuleParameterProviderUi(null, null);
                var server = provider.GetEnvironmentServer();
                Assert.Equal("127.0.0.2", server.Hostname);
                Assert.Equal("dbUser", server.Username);
                Assert.Equal("dbPass", crypto.Decrypt(server.Password));
                Assert.Equal("ProdDb", provider.GetEnvironmentDatabaseName());
                // 1433 is the port that NewEnvironment gives every environment.
                Assert.Equal(1433, provider.GetEnvironmentPort());

                // Deleting the default environment makes the remaining one the default.
                new EnvironmentConfiguration().DeleteEnvironment(prod);
                // With Prod deleted only Test is left, so it must become the default; if no
                // default exists, the null-conditional turns that into a failed assert rather than
                // an exception.
                Assert.Equal("Test", new EnvironmentConfiguration().GetDefaultEnvironment()?.Name);
            }
        }

        [Fact]
        public void Environment_MissingFile_GivesNoEnvironment_LegacyXml_GivesItsDefaultsPersisted()
        {
            using (var appData = new AppDataScope())
            {
                // With no configuration files at all, both calls return null rather than an empty
                // list or a made-up default.
                Assert.Null(new EnvironmentConfiguration().LoadEnvironmentsData());
                Assert.Null(new EnvironmentConfiguration().GetDefaultEnvironment());
            }

            using (var appData = new AppDataScope())
            {
                // The environments of an older launcher, kept in EnvironmentsConfiguration.xml.
                var legacy = NewEnvironment("Legacy", "127.0.0.3", "LegacyDb");
                legacy.Default = true;
                // The older launcher's file is written directly with the shared
                // ConfigurationManager, bypassing EnvironmentConfiguration.
                new TORBEDOR.Wpf.Common.UI.Configuration.ConfigurationManager("EnvironmentsConfiguration.xml", appData.ConfigurationDirectory)
                    .SaveToSettings(new EnvironmentsData(new List<EnvironmentData> { legacy }));

                // With no environments of its own, the launcher falls back to the legacy XML for
                // its default environment.
                Assert.Equal("Legacy", new EnvironmentConfiguration().GetDefaultEnvironment().Name);

                // Deleting the legacy file shows that the read above copied the environment into
                // the launcher's own configuration instead of reading the XML every time.
                File.Delete(Path.Combine(appData.ConfigurationDirectory, "EnvironmentsConfiguration.xml"));
                var persisted = new EnvironmentConfiguration().GetDefaultEnvironment();
                Assert.Equal("Legacy", persisted.Name);
                Assert.Equal("LegacyDb", persisted.Database);
            }
        }

        /// <summary>
        /// Builds an environment with SQL authentication, user dbUser, port 1433 and an empty
        /// password; the description comes from the name, for example Test gives "Test
        /// environment".
        /// </summary>
        private static EnvironmentData NewEnvironment(string name, string server, string database)
        {
            return new EnvironmentData
            {
                Name = name,
                Description = name + " environment",
                Server = server,
                Port = 1433,
                Database = database,
                WindowsAuthentication = false,
                EnvironmentUser = "dbUser",
                Password = string.Empty
            };
        }
    }
}
