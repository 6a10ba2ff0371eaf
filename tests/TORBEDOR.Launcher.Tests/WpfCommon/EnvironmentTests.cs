/*
 * Drives stored database environments end to end. List and details view models are built over an
 * EnvironmentConfiguration that points at a fresh temporary directory. Changes go through their
 * Save, Edit, Delete and command members, and each result is checked by loading the file again
 * with a new configuration instance. Load, NewList, NewDetails and Add build these objects the
 * same way in every test, and all of them share one event aggregator and one
 * RecordingDialogHandler whose Answer decides confirmation prompts. Other tests write
 * configuration files in older or broken forms by hand, or call EnvironmentsHelper and
 * ConfigurationManager directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;
using Xunit;

namespace TORBEDOR.Launcher.Tests.WpfCommon
{
    /// <summary>
    /// Database environments kept in EnvironmentsConfiguration.config, driven through the list and details view
    /// models the way the settings page wires them.
    /// </summary>
    public class EnvironmentTests
    {
        /// <summary>
        /// Name of the file the configuration writes into the directory; the tests read it, write
        /// older formats into it and copy it on export.
        /// </summary>
        private const string ConfigFileName = "EnvironmentsConfiguration.config";
        /// <summary>
        /// Shared by every view model a test builds, so a Collector subscribed here sees the events
        /// that the list and details models publish.
        /// </summary>
        private readonly EventAggregator _eventAggregator = new EventAggregator();
        /// <summary>
        /// The tests change its Answer between steps to decide whether a delete confirmation is
        /// accepted.
        /// </summary>
        private readonly RecordingDialogHandler _dialogs = new RecordingDialogHandler();

        /// <summary>
        /// Covers one entry's whole life in a single flow: each step reloads from disk, so a later
        /// step starts from what the earlier one actually stored.
        /// </summary>
        [Fact]
        public void Environments_AddEditMakeDefaultDeleteExport_AreReadBackByNewInstance()
        {
            using (var dir = new TempDir())
            using (var export = new TempDir())
            {
                var list = NewList(dir.Path);
                // Prod uses a SQL login and keeps user and password; Test passes a null user,
                // which Add turns into Windows authentication.
                Add(dir.Path, list, "Prod", "sa", "secret");
                Add(dir.Path, list, "Test", null, null);

                // The first environment added is expected to become the default.
                var loaded = Load(dir.Path);
                Assert.Equal(new[] { "Prod", "Test" }, loaded.Environments.Select(x => x.Name));
                var prod = loaded.Environments.Single(x => x.Name == "Prod");
                Assert.True(prod.Default);
                Assert.False(prod.WindowsAuthentication);
                // The stored password must differ from the typed one, while a details model opened
                // on that entry must give "secret" back, so the value is changed on save and
                // restored on load.
                Assert.NotEqual("secret", prod.Password);
                Assert.Equal("secret", NewDetails(dir.Path, list, prod).Password);

                // Edit then Save on an existing entry must replace it rather than add a copy, so
                // the count stays at 2.
                var edit = NewDetails(dir.Path, list, loaded.Environments.Single(x => x.Name == "Test"));
                edit.Edit();
                edit.EnvironmentDescription = "Changed";
                edit.Save();
                loaded = Load(dir.Path);
                Assert.Equal(2, loaded.Environments.Count);
                Assert.Equal("Changed", loaded.Environments.Single(x => x.Name == "Test").Description);

                // The list does not store the default itself but calls this delegate, which loads
                // the file, marks the chosen entry and saves the set that
                // EnvironmentsHelper.SetDefaultEnvironment returns.
                list.ChangeDefaultEnvironment = environment =>
                {
                    var configuration = new EnvironmentConfiguration(dir.Path);
                    var environments = configuration.LoadEnvironmentsData();
                    environment.Default = true;
                    configuration.SaveEnvironmentsData(EnvironmentsHelper.SetDefaultEnvironment(environments, environment));
                };
                // Reloads the list so its item view models match the file before the command runs
                // on the Test item.
                list.LoadEnvironments(loaded);
                list.EnvironmentItemControlViewModels.Single(x => x.EnvironmentName == "Test")
                    .MakeDefaultEnvironmentCommand.Execute(null);
                loaded = Load(dir.Path);
                Assert.Equal("Test", loaded.Environments.Single(x => x.Default).Name);

                // A declined confirmation must leave both entries in the file.
                _dialogs.Answer = false;
                NewDetails(dir.Path, list, loaded.Environments.Single(x => x.Name == "Test")).DeleteEnvironmentAsync();
                Assert.Equal(2, Load(dir.Path).Environments.Count);

                _dialogs.Answer = true;
                // The collector must subscribe before the delete so it catches the page event
                // published after it.
                var pages = new Collector<PageEvent>(_eventAggregator);
                NewDetails(dir.Path, list, loaded.Environments.Single(x => x.Name == "Test")).DeleteEnvironmentAsync();
                loaded = Load(dir.Path);
                // Deleting the default Test entry leaves Prod alone, and Prod must take over as
                // default; the list page is then asked to open, which arrives on another thread,
                // hence Wait.Until.
                Assert.Equal("Prod", Assert.Single(loaded.Environments).Name);
                Assert.True(loaded.Environments[0].Default);
                Assert.True(Wait.Until(() => pages.Messages.Any(x => x.ViewModel == list && x.OpenPage)));

                // Export runs this delegate, which copies the file into the second directory so
                // the copy can be loaded like any other configuration.
                list.ExportConfigurationDelegate = () => File.Copy(Path.Combine(dir.Path, ConfigFileName),
                    Path.Combine(export.Path, ConfigFileName));
                list.LoadEnvironments(loaded);
                Assert.True(list.ExportConfigurationCommand.CanExecute(null));
                list.ExportConfigurationCommand.Execute(null);
                var exported = Assert.Single(Load(export.Path).Environments);
                // These are the values Add wrote for Prod; Add never sets a port, so 1433 is the
                // value a new details model starts with.
                Assert.Equal(new[] { "Prod", "Production", "db01", "1433", "Main", "sa", "True" },
                    new[] { exported.Name, exported.Description, exported.Server, exported.Port.ToString(),
                        exported.Database, exported.EnvironmentUser, exported.Default.ToString() });
            }
        }

        /// <summary>
        /// A duplicate name gets a numbered suffix: the second "Prod" becomes "Prod - 1". A name
        /// already ending in " - 1" has that number raised, so the second "Prod - 3 - 1" becomes
        /// "Prod - 3 - 2".
        /// </summary>
        [Fact]
        public void Save_NameTaken_AddsUnderUniqueName()
        {
            using (var dir = new TempDir())
            {
                var list = NewList(dir.Path);
                Add(dir.Path, list, "Prod", null, null);
                Add(dir.Path, list, "Prod", null, null);
                Add(dir.Path, list, "Prod - 3 - 1", null, null);
                Add(dir.Path, list, "Prod - 3 - 1", null, null);

                Assert.Equal(new[] { "Prod", "Prod - 1", "Prod - 3 - 1", "Prod - 3 - 2" }, Load(dir.Path).Environments.Select(x => x.Name));
            }
        }

        /// <summary>
        /// With no configuration file, Load returns null and the list shows exactly one placeholder
        /// item flagged VisibilityNoEnvironmentsExist.
        /// </summary>
        [Fact]
        public void Load_NoConfigurationYet_TakesXmlDefaultsAndStoresThem()
        {
            using (var dir = new TempDir())
            {
                Assert.Null(Load(dir.Path));
                Assert.Single(NewList(dir.Path).EnvironmentItemControlViewModels, x => x.VisibilityNoEnvironmentsExist);

                // Next, an EnvironmentsConfiguration.xml placed in the directory supplies default
                // entries.
                File.WriteAllText(Path.Combine(dir.Path, "EnvironmentsConfiguration.xml"),
                    "<AppConfig><Environments><Environment><Default>true</Default><Name>Shipped</Name>"
                    + "<Description>d</Description><Server>srv</Server><Port>1500</Port><Database>db</Database>"
                    + "<WindowsAuthentication>true</WindowsAuthentication></Environment></Environments></AppConfig>");
                Assert.Equal("Shipped", Assert.Single(Load(dir.Path).Environments).Name);

                // With the XML gone the same entry still loads, so the first load wrote the
                // defaults into the configuration file; the port 1500 and the Default flag survive
                // as well.
                File.Delete(Path.Combine(dir.Path, "EnvironmentsConfiguration.xml"));
                var stored = Assert.Single(Load(dir.Path).Environments);
                Assert.Equal(new object[] { "Shipped", 1500, true }, new object[] { stored.Name, stored.Port, stored.Default });
            }
        }

        [Fact]
        public void Load_SectionOfOlderLauncher_IsMigrated()
        {
            using (var dir = new TempDir())
            {
                // The section type names the assembly of an older launcher, and loading must still
                // read its Environment element.
                File.WriteAllText(Path.Combine(dir.Path, ConfigFileName),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>"
                    + "<section name=\"EnvironmentSection\" type=\"TORBEDOR.Launcher.Logic.Configuration.Sections."
                    + "EnvironmentSection, TORBEDOR.Launcher.Logic\" /></configSections><EnvironmentSection>"
                    + "<Environment Default=\"true\" Name=\"Old\" Description=\"d\" Server=\"srv\" Port=\"1433\" "
                    + "Database=\"db\" WindowsAuthentication=\"true\" EnvironmentUser=\"\" Password=\"\" />"
                    + "</EnvironmentSection></configuration>");

                Assert.Equal("Old", Assert.Single(Load(dir.Path).Environments).Name);
            }
        }

        /// <summary>
        /// Removing C, which is not the default, must leave B as the only default; deleting B, the
        /// default, through the configuration must then promote A, the first remaining entry.
        /// </summary>
        [Fact]
        public void Delete_LeavesExactlyOneDefault()
        {
            var environments = new EnvironmentsData(new List<EnvironmentData>
            {
                new EnvironmentData { Name = "A" }, new EnvironmentData { Name = "B", Default = true },
                new EnvironmentData { Name = "C" }
            });
            EnvironmentsHelper.DeleteEnvironment(environments, environments.Environments[2]);
            Assert.Equal("B", Assert.Single(environments.Environments, x => x.Default).Name);

            using (var dir = new TempDir())
            {
                var configuration = new EnvironmentConfiguration(dir.Path);
                configuration.SaveEnvironmentsData(environments);
                configuration.DeleteEnvironment(environments.Environments[1]);
                Assert.Equal("A", configuration.GetDefaultEnvironment()?.Name);
            }
        }

        [Fact]
        public void Edit_ProfileWithFolder_KeepsItsFolder()
        {
            using (var dir = new TempDir())
            {
                // Takes the place of the file-backed manager so the test can see both arguments of
                // SaveEnvironment; the folder must appear on both the edited and the old copy.
                var configuration = new RecordingConfiguration();
                var details = NewDetails(dir.Path, NewList(dir.Path), new EnvironmentData
                {
                    Name = "Prod", Description = "d", Server = "db01", Port = 1433, Database = "Main",
                    WindowsAuthentication = true, InstallationFolder = "Programs"
                });
                details.ConfigurationManager = configuration;
                details.Edit();
                details.Save();
                Assert.Equal(new[] { "Programs", "Programs" },
                    new[] { configuration.Saved.InstallationFolder, configuration.Old.InstallationFolder });
            }
        }

        [Fact]
        public void XmlSettings_MalformedFile_SaveWritesTheNewSettings()
        {
            using (var dir = new TempDir())
            {
                // Truncated XML with unclosed elements; SaveToSettings must still write, and
                // LoadFromSettings must read the new data back.
                File.WriteAllText(Path.Combine(dir.Path, "EnvironmentsConfiguration.xml"), "<AppConfig><Environments>");
                var manager = new ConfigurationManager("EnvironmentsConfiguration.xml", dir.Path);
                manager.SaveToSettings(new EnvironmentsData(new List<EnvironmentData> { new EnvironmentData { Name = "Shipped" } }));
                Assert.Equal("Shipped", Assert.Single(manager.LoadFromSettings<EnvironmentsData>().Environments).Name);
            }
        }

        [Fact]
        public void Save_SectionWithInvalidValue_AddsNoSecondSection()
        {
            using (var dir = new TempDir())
            {
                var file = Path.Combine(dir.Path, ConfigFileName);
                // Port holds text that is not a number.
                File.WriteAllText(file,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>"
                    + "<section name=\"EnvironmentSection\" type=\"TORBEDOR.Wpf.Common.UI.Configuration.Sections."
                    + "EnvironmentSection, TORBEDOR.Wpf.Common.UI\" /></configSections><EnvironmentSection>"
                    + "<Environment Default=\"true\" Name=\"Old\" Description=\"d\" Server=\"srv\" Port=\"abc\" "
                    + "Database=\"db\" WindowsAuthentication=\"true\" EnvironmentUser=\"\" Password=\"\" />"
                    + "</EnvironmentSection></configuration>");

                // Record.Exception absorbs whatever the save throws, because only the file
                // contents are checked afterwards.
                Record.Exception(() => new EnvironmentConfiguration(dir.Path).SaveEnvironmentsData(new EnvironmentsData()));

                // The file must still hold one section declaration and one EnvironmentSection
                // element, not a second one added beside the first.
                var config = XDocument.Load(file);
                Assert.Single(config.Descendants("section"));
                Assert.Single(config.Root.Elements("EnvironmentSection"));
            }
        }

        private static EnvironmentsData Load(string dir)
        {
            // Uses a new configuration instance on every call, so the results come from the file
            // rather than from an object held in memory.
            return new EnvironmentConfiguration(dir).LoadEnvironmentsData();
        }

        private EnvironmentListControlViewModel NewList(string dir)
        {
            // The list starts from whatever the directory holds, which is null while no file
            // exists yet.
            return new EnvironmentListControlViewModel(_eventAggregator, new ValidationService(), _dialogs, null,
                Load(dir));
        }

        private EnvironmentDetailsControlViewModel NewDetails(string dir, EnvironmentListControlViewModel list,
            EnvironmentData environment)
        {
            // Given an environment, the model opens in edit mode; without one it opens in add
            // mode. Delete stays hidden in both cases.
            return new EnvironmentDetailsControlViewModel(_eventAggregator, new ValidationService(), _dialogs, null,
                new EnvironmentConfiguration(dir), list, environment)
            {
                VisibilityEditEnvironment = environment != null,
                VisibilitySaveEnvironment = environment == null,
                VisibilityDeleteEnvironment = false,
                ViewName = "ENVIRONMENT",
                NavigationEnabled = true
            };
        }

        private void Add(string dir, EnvironmentListControlViewModel list, string name, string user, string password)
        {
            var details = NewDetails(dir, list, null);
            details.EnvironmentName = name;
            details.EnvironmentDescription = "Production";
            details.EnvironmentServer = "db01";
            details.EnvironmentDatabase = "Main";
            // A null user selects Windows authentication; user and password are still assigned, as
            // null.
            details.WindowsAuthenticationActive = user == null;
            details.EnvironmentUser = user;
            details.Password = password;
            // Checking SaveIsEnabled first makes a validation failure show up here rather than as
            // a save that silently does nothing.
            Assert.True(details.SaveIsEnabled);
            details.Save();
        }

        /// <summary>Keeps what the details page hands to SaveEnvironment.</summary>
        private sealed class RecordingConfiguration : IEnvironmentConfigurationManager
        {
            public EnvironmentData Saved { get; private set; }

            public EnvironmentData Old { get; private set; }

            public void SaveEnvironmentsData(EnvironmentsData environments)
            {
            }

            /// <summary>
            /// Loads and default changes return null because the test only uses SaveEnvironment.
            /// </summary>
            public EnvironmentsData LoadEnvironmentsData() => null;

            public EnvironmentsData MakeEnvironmentDefault(EnvironmentData environmentData) => null;

            public void SaveEnvironment(EnvironmentData environmentData, EnvironmentData oldEnvironmentData)
            {
                Saved = environmentData;
                Old = oldEnvironmentData;
            }

            public void DeleteEnvironment(EnvironmentData environmentData)
            {
            }
        }
    }
}
