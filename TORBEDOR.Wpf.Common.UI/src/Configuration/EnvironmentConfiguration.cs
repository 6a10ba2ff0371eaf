using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;
using TORBEDOR.Wpf.Common.UI.Configuration.Converter;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Configuration.Elements;
using TORBEDOR.Wpf.Common.UI.Configuration.Sections;
using TORBEDOR.Launcher.Contract.Data;

namespace TORBEDOR.Wpf.Common.UI.Configuration
{
    /// <summary>
    /// Persists the environment list in a config section and falls back to defaults from the XML
    /// file when no section is saved yet.
    /// </summary>
    public class EnvironmentConfiguration : ConfigurationBase, IEnvironmentConfigurationManager
    {
        private EnvironmentSection environmentSection;
        private readonly EnvironmentsData defaultEnvironmentData;

        public EnvironmentConfiguration(string configurationPath) : base(configurationPath,
            "EnvironmentsConfiguration.config")
        {
            // Runs before the section is read so that a file written with the older section type
            // string can still be loaded.
            UpdateSection(Path.Combine(configurationPath, "EnvironmentsConfiguration.config"));
            //Loads the default data configured in the EnvironmentsConfiguration.xml file
            defaultEnvironmentData = new XmlToConfigConverter()
                                     .LoadXmlConfig<EnvironmentsData>(configurationPath);
            //Loads the data if it is saved, otherwies we get null
            environmentSection = GetSection<EnvironmentSection>("EnvironmentSection", false, false);
        }

        protected override XElement GetSectionConfigurationElement()
        {
            return new XElement("section",
                new XAttribute("name", "EnvironmentSection"),
                new XAttribute("type",
                    typeof(EnvironmentSection).Namespace + ".EnvironmentSection, "
                    + typeof(EnvironmentSection).Assembly.GetName()
                                                .Name
                )
            );
        }

        protected override XElement GetSectionDefaultElement()
        {
            return
                new XElement("EnvironmentSection",
                    new XElement("Environment",
                        new XAttribute("Default", false),
                        new XAttribute("Name", "Name"),
                        new XAttribute("Description", "Name"),
                        new XAttribute("Server", "Name"),
                        new XAttribute("Port", 1433),
                        new XAttribute("Database", "Name"),
                        new XAttribute("WindowsAuthentication", false),
                        new XAttribute("EnvironmentUser", "Name"),
                        new XAttribute("Password", ""))
                );
        }

        public EnvironmentsData LoadEnvironmentsData()
        {
            // First run: the defaults are written to the section, so later loads read the section
            // and no longer the XML defaults.
            if (Equals(environmentSection, null))
            {
                if (defaultEnvironmentData != null)
                {
                    SaveEnvironmentsData(defaultEnvironmentData);
                }

                // May return null when neither the section nor the XML defaults exist; callers
                // other than GetDefaultEnvironment do not check.
                return defaultEnvironmentData;
            }
            else
            {
                var environments = new List<EnvironmentData>();
                foreach (EnvironmentElement element in environmentSection.EnvironmentSettings)
                {
                    var envData = ConvertElementToEnvironmentData(element);
                    environments.Add(envData);
                }

                return new EnvironmentsData(environments);
            }
        }

        public void SaveEnvironmentsData(EnvironmentsData environments)
        {
            environmentSection = GetSection<EnvironmentSection>("EnvironmentSection", true, true);
            // The collection is cleared and rebuilt in full, so the saved list is exactly the list
            // passed in.
            environmentSection.EnvironmentSettings.Clear();
            foreach (var environmentData in environments.Environments)
            {
                var envElement = ConvertEnvironmentToElement(environmentData);
                environmentSection.EnvironmentSettings.Add(envElement);
            }

            Save("EnvironmentsData");
        }


        public EnvironmentsData MakeEnvironmentDefault(EnvironmentData environmentData)
        {
            // Passing null makes the first environment the default when none is; an empty list is
            // left as is.
            var envsData = LoadEnvironmentsData();
            var finalEnvs = EnvironmentsHelper.SetDefaultEnvironment(envsData, environmentData);
            SaveEnvironmentsData(finalEnvs);

            return finalEnvs;
        }

        public void SaveEnvironment(EnvironmentData environmentData, EnvironmentData oldEnvironmentData)
        {
            var environments = LoadEnvironmentsData();

            var updatedEnvironments = EnvironmentsHelper.UpdatesEnvironments(environments,
                environmentData, oldEnvironmentData);
            // The old entry is removed before adding, so an edit replaces it and may rename the
            // new entry if another entry uses the same name.
            var finalEnvs = EnvironmentsHelper.AddToEnvironmentsWithUniqueName(updatedEnvironments, environmentData);
            var defEnvs = EnvironmentsHelper.SetDefaultEnvironment(finalEnvs, environmentData);

            SaveEnvironmentsData(defEnvs);

            Save(environmentData.Name);
        }

        public void DeleteEnvironment(EnvironmentData environmentData)
        {
            var environments = LoadEnvironmentsData();
            var conf = environments.Environments.Find(x => x.Name.Equals(environmentData.Name));
            environments.Environments.Remove(conf);
            // Saved first, so the default change below loads the list without the deleted entry
            // and its result is what stays.
            SaveEnvironmentsData(environments);
            MakeEnvironmentDefault(environments.Environments.FirstOrDefault());
        }

        public EnvironmentData GetDefaultEnvironment()
        {
            var environments = LoadEnvironmentsData();
            if (environments == null || environments.Environments.Count <= 0)
            {
                return null;
            }

            return environments.Environments.FirstOrDefault(x => x.Default);
        }

        public DatabaseServer ConvertEnvironmentDataToDatabaseServer(EnvironmentData envDataEnvironment)
        {
            if (envDataEnvironment == null)
            {
                return null;
            }

            // Port and Database are not carried over into DatabaseServer.
            return new DatabaseServer
            {
                Username = envDataEnvironment.EnvironmentUser,
                Password = envDataEnvironment.Password,
                Hostname = envDataEnvironment.Server,
                WindowsAuthentication = envDataEnvironment.WindowsAuthentication
            };
        }

        /// <summary>
        ///     Converts the EnvironmentData to the element that will be stored in the xml.
        /// </summary>
        private EnvironmentElement ConvertEnvironmentToElement(EnvironmentData environment)
        {
            if (environment == null)
            {
                return null;
            }

            return new EnvironmentElement
            {
                Database = environment.Database,
                Default = environment.Default,
                Description = environment.Description,
                EnvironmentUser = environment.EnvironmentUser,
                Name = environment.Name,
                Password = environment.Password,
                Port = environment.Port,
                Server = environment.Server,
                WindowsAuthentication = environment.WindowsAuthentication
            };
        }

        /// <summary>
        ///     Converts the config Element to the EnvironmentData object.
        /// </summary>
        private EnvironmentData ConvertElementToEnvironmentData(EnvironmentElement environmentElement)
        {
            if (environmentElement == null)
            {
                return null;
            }

            return new EnvironmentData
            {
                Database = environmentElement.Database,
                Default = environmentElement.Default,
                Description = environmentElement.Description,
                EnvironmentUser = environmentElement.EnvironmentUser,
                Name = environmentElement.Name,
                Password = environmentElement.Password,
                Port = environmentElement.Port,
                Server = environmentElement.Server,
                WindowsAuthentication = environmentElement.WindowsAuthentication
            };
        }

        private void UpdateSection(string filePath)
        {
            // A missing or blank file is left alone; only a file that mentions "Launcher" is
            // rewritten.
            if (!File.Exists(filePath))
            {
                return;
            }

            string xmlString;
            using (var reader
                = new StreamReader(
                    new FileStream(filePath, FileMode.Open, FileAccess.Read),
                    Encoding.UTF8))
            {
                xmlString = reader.ReadToEnd();
            }

            if (string.IsNullOrWhiteSpace(xmlString))
            {
                return;
            }

            var regex = new Regex("Launcher");
            var match = regex.IsMatch(xmlString);
            if (match)
            {
                var newSectionTypeString = "TORBEDOR.Wpf.Common.UI.Configuration.Sections.EnvironmentSection, TORBEDOR.Wpf.Common.UI";
                var oldSectionTypeString =
                    "TORBEDOR.Launcher.Logic.Configuration.Sections.EnvironmentSection, TORBEDOR.Launcher.Logic";
                // The old type string is used as a regex pattern, so its dots match any character.
                var resultString = Regex.Replace(xmlString, oldSectionTypeString, newSectionTypeString);

                using (var writer = new StreamWriter(filePath))
                {
                    writer.Write(resultString);
                }
            }
        }
    }
}
