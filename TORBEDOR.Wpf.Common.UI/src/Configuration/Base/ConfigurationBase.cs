/*
 * Manages one configuration file, opened through ConfigurationManager as a mapped exe
 * configuration, and creates its directory and a bare configuration root when they are absent.
 * Derived classes read typed sections through GetSection<T>. When a section is missing or
 * unreadable, its declaration and default values, supplied by the two abstract element methods,
 * are written straight into the XML with XDocument. Those edits bypass the Configuration object,
 * so RefreshFile reopens it after each write. Failures are logged through LogHelper and turned
 * into default values rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TORBEDOR.Logging;

namespace TORBEDOR.Wpf.Common.UI.Configuration.Base
{
    public abstract class ConfigurationBase
    {
        protected ConfigurationBase(string configDirectory, string configFileName)
        {
            ConfigurationFile = Path.Combine(configDirectory, configFileName);
            ExeConfigurationFileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = Path.Combine(configDirectory, configFileName)
            };
            // Runs before any section is read so that the file and Configuration exist. If opening
            // fails, Configuration stays null, and later reads end in GetSection<T>'s catch and
            // return default.
            RefreshFile();
        }

        protected string ConfigurationFile { get; }

        protected ExeConfigurationFileMap ExeConfigurationFileMap { get; }

        protected System.Configuration.Configuration Configuration { get; private set; }

        protected T GetSection<T>(string sectionName, bool createSectionIfNotExists, bool createDefaultValueIfNotExists)
        {
            try
            {
                // Convert.ChangeType does not cast objects that are not IConvertible: it returns
                // the section only when T is exactly the section's runtime type. A base class or
                // interface as T throws InvalidCastException and yields default, and a null
                // section yields null.
                return (T)Convert.ChangeType(GetSection(sectionName,
                    createSectionIfNotExists, createDefaultValueIfNotExists), typeof(T));
            }
            catch (Exception e)
            {
                LogHelper.Error($"Could not load config {sectionName} section");
                LogHelper.Error(e.Message);

                if (e.InnerException != null) LogHelper.Error(e.InnerException.Message);

                return default(T);
            }
        }

        /// <summary>
        /// Writes the loaded sections in full (Mono drops a loaded section that is unmodified since
        /// the last save when saving only modified settings, so a second save would empty it), then
        /// refreshes the named section so that later ConfigurationManager reads see the new values.
        /// Errors are logged, not rethrown.
        /// </summary>
        protected void Save(string propertyName)
        {
            try
            {
                Configuration.Save(ConfigurationSaveMode.Full);
                System.Configuration.ConfigurationManager.RefreshSection(propertyName);
            }
            catch (Exception e)
            {
                LogHelper.Error($"Could not save {propertyName}.");
                LogHelper.Error(e.Message);

                if (e.InnerException != null) LogHelper.Error(e.InnerException.Message);
            }
        }

        protected XElement GetSectionElement(XDocument document, string sectionName)
        {
            // Scans every node in document order, at any depth, and returns the first element
            // whose full name equals sectionName. XName.ToString writes a namespaced name as
            // {ns}name, so a namespaced element never matches a plain name.
            foreach (XNode node in document.DescendantNodes().ToList())
            {
                var element = node as XElement;

                if (element == null || !element.Name.ToString().Equals(sectionName)) continue;

                return element;
            }

            return null;
        }

        protected void AddAttribute(XElement element, string name, string value)
        {
            // Adding an attribute whose name the element already has throws
            // InvalidOperationException; AddAttributeIfNotExists checks first to avoid that.
            element.Add(new XAttribute(name, value));
        }

        protected bool AttributeExists(IEnumerable<XAttribute> attributes, string name)
        {
            // Compares local names only, so an attribute in any namespace counts as present.
            return attributes.Any(x => x.Name.LocalName.Equals(name));
        }

        protected void AddAttributeIfNotExists(XElement sectionElement, IEnumerable<XAttribute> attributes,
            string attributeName, string defaultValue)
        {
            if (!AttributeExists(attributes, attributeName)) AddAttribute(sectionElement, attributeName, defaultValue);
        }

        protected abstract XElement GetSectionConfigurationElement();

        /// <summary>
        /// The returned element is appended under the root as the section's values. The error path
        /// in GetSection looks for it by sectionName, so its name should match sectionName.
        /// </summary>
        protected abstract XElement GetSectionDefaultElement();

        private XDocument GetConfig()
        {
            try
            {
                return XDocument.Load(ConfigurationFile);
            }
            catch (Exception)
            {
                // Any load failure, a missing or malformed file alike, yields a document with only
                // an empty configuration root; callers that save this document replace the file's
                // previous content.
                return new XDocument(new XElement("configuration"));
            }
        }

        protected void RefreshFile()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigurationFile));
                Configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(ExeConfigurationFileMap,
                    ConfigurationUserLevel.None);

                // HasFile is false when the mapped file does not exist. A bare file is then
                // written and reopened so that Configuration reflects the file on disk.
                if (!Configuration.HasFile)
                {
                    GetConfig().Save(ConfigurationFile);

                    Configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(ExeConfigurationFileMap,
                        ConfigurationUserLevel.None);
                }

                Configuration.Save();
            }
            catch (Exception e)
            {
                LogHelper.Error($"Could not save {ConfigurationFile}.");
                LogHelper.Error(e.Message);

                if (e.InnerException != null) LogHelper.Error(e.InnerException.Message);
            }
        }

        private ConfigurationSection GetSection(string sectionName, bool createSectionIfNotExists,
            bool createDefaultValueIfNotExists)
        {
            try
            {
                // Configuration.GetSection returns null for an undeclared section. Only then are
                // the declaration and the defaults added, each only if its flag is set.
                if (Configuration.GetSection(sectionName) == null)
                {
                    if (createSectionIfNotExists) SetSection();
                    if (createDefaultValueIfNotExists) AddSectionValue();
                }

                // Reopens Configuration so that the next read sees the XML just written.
                RefreshFile();

                return Configuration.GetSection(sectionName);
            }
            catch (ConfigurationErrorsException e)
            {
                Console.WriteLine(e);
                // Only a declaration or values that the file lacks are added.
                var config = GetConfig();
                // declared is null when the file has no configSections element, and "!= true"
                // treats that as undeclared.
                var declared = GetConfigSections(config)?.Elements().Any(x => (string)x.Attribute("name") == sectionName);
                if (createSectionIfNotExists && declared != true) SetSection();
                if (createDefaultValueIfNotExists && GetSectionElement(config, sectionName) == null) AddSectionValue();

                RefreshFile();
                // A second ConfigurationErrorsException here is not caught in this method;
                // GetSection<T> logs it and returns default.
                return Configuration.GetSection(sectionName);
            }
        }

        private void SetSection()
        {
            XDocument config = GetConfig();
            XElement configSections = GetConfigSections(config);
            if (configSections == null)
                config.Root?.Add(new XElement("configSections", GetSectionConfigurationElement()));
            else
                configSections.Add(GetSectionConfigurationElement());
            config.Save(ConfigurationFile);
        }

        private void AddSectionValue()
        {
            XDocument config = GetConfig();
            XElement configSectionValues = GetSectionDefaultElement();
            // Appended without checking for an existing element, so callers decide when defaults
            // are missing.
            config.Root?.Add(configSectionValues);
            config.Save(ConfigurationFile);
        }

        private XElement GetConfigSections(XDocument config)
        {
            return config.Root?.Element("configSections");
        }
    }
}
