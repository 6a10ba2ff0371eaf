using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TORBEDOR.Wpf.Common.UI.Configuration.Base;
using TORBEDOR.Launcher.Logic.Configuration.ConfigData;
using TORBEDOR.Launcher.Logic.Configuration.Sections;
using TORBEDOR.Launcher.Logic.Interfaces;

namespace TORBEDOR.Launcher.Logic.Configuration
{
    /// <summary>
    /// Configuration class for development settings
    /// </summary>
    /// <seealso cref="ConfigurationBase" />
    /// <seealso cref="IDevelopmentConfiguration" />
    public class DevelopmentConfiguration : ConfigurationBase, IDevelopmentConfiguration
    {
        /// <summary>
        /// Null when the section is missing; the property accessors then throw
        /// NullReferenceException, so check SectionExists first.
        /// </summary>
        private readonly DevelopmentSection _developmentSection;
        private readonly DevelopmentData _defaultDevelopmentData;

        /// <summary>
        /// Constructor for DevelopmentConfiguration.
        /// </summary>
        public DevelopmentConfiguration() : base(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                TORBEDOR.Launcher.Logic.Definitions.Directories.DefaultPaths.Configuration),
            TORBEDOR.Launcher.Logic.Definitions.Files.Names.LauncherConfiguration)
        {
            _defaultDevelopmentData = new DevelopmentData()
            {
                UseDevChannelForProducts = false,
                UseTestRepoForMainUpdates = false,
                TestRepoForMainUpdatesUrl = string.Empty,
                ComponentProductCodesUrl = string.Empty,
                VcRedistX64Url = string.Empty,
                VcRedistX86Url = string.Empty
            };
            // Must run after the defaults are set, because the base class may ask for
            // GetSectionDefaultElement while adding the section.
            _developmentSection = GetSection<DevelopmentSection>(TORBEDOR.Launcher.Logic.Definitions.Configuration.Sections.Development, false, false);
            SectionExists = _developmentSection != null;
        }

        /// <summary>
        /// Option to use the development channel for product activation/deactivation.
        /// This applies only to those products that offer a development channel.
        /// </summary>
        public bool UseDevChannelForProducts
        {
            get => _developmentSection.UseDevChannelForProducts;
            set
            {
                _developmentSection.UseDevChannelForProducts = value;
                // Every setter saves right away, so setting three properties writes the file three
                // times.
                Save(nameof(UseDevChannelForProducts));
            }
        }

        /// <summary>
        /// Option to use the test repository  URL to check for main updates, overriding the default one.
        /// </summary>
        public bool UseTestRepoForMainUpdates
        {
            get => _developmentSection.UseTestRepoForMainUpdates;
            set
            {
                _developmentSection.UseTestRepoForMainUpdates = value;
                Save(nameof(UseTestRepoForMainUpdates));
            }
        }

        /// <summary>
        /// The test repository URL to use when checking for main updates, if option to do so is in effect
        /// </summary>
        public string TestRepoForMainUpdatesUrl
        {
            get => _developmentSection.TestRepoForMainUpdatesUrl;
            set
            {
                _developmentSection.TestRepoForMainUpdatesUrl = value; 
                Save(nameof(TestRepoForMainUpdatesUrl));
            }
        }

        /// <summary>
        /// The URL set in the development section, else the fixed URL.
        /// </summary>
        public static string GetUrl(Func<IDevelopmentConfiguration, string> setting, string fixedUrl)
        {
            var developmentConfiguration = new DevelopmentConfiguration();
            var url = developmentConfiguration.SectionExists ? setting(developmentConfiguration) : null;
            return string.IsNullOrWhiteSpace(url) ? fixedUrl : url;
        }

        /// <summary>
        /// The URL of the component product codes file; empty for the fixed URL.
        /// </summary>
        public string ComponentProductCodesUrl
        {
            get => _developmentSection.ComponentProductCodesUrl;
            set
            {
                _developmentSection.ComponentProductCodesUrl = value;
                Save(nameof(ComponentProductCodesUrl));
            }
        }

        /// <summary>
        /// The URL of the x64 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        public string VcRedistX64Url
        {
            get => _developmentSection.VcRedistX64Url;
            set
            {
                _developmentSection.VcRedistX64Url = value;
                Save(nameof(VcRedistX64Url));
            }
        }

        /// <summary>
        /// The URL of the x86 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        public string VcRedistX86Url
        {
            get => _developmentSection.VcRedistX86Url;
            set
            {
                _developmentSection.VcRedistX86Url = value;
                Save(nameof(VcRedistX86Url));
            }
        }

        /// <summary>
        /// <see langword="true" /> if the development section exists in the configuration file, otherwise <see langword="false" />.
        /// </summary>
        public bool SectionExists { get; }

        /// <summary>
        /// Gets the section configuration element.
        /// </summary>
        /// <returns></returns>
        protected override XElement GetSectionConfigurationElement()
        {
            // The type string has the form "Namespace.DevelopmentSection, AssemblyName" so
            // System.Configuration can load the section handler.
            return new XElement(TORBEDOR.Launcher.Logic.Definitions.Configuration.AttributeNames.Section,
                new XAttribute(TORBEDOR.Launcher.Logic.Definitions.Configuration.AttributeNames.Name, TORBEDOR.Launcher.Logic.Definitions.Configuration.Sections.Development),
                new XAttribute(TORBEDOR.Launcher.Logic.Definitions.Configuration.AttributeNames.Type, typeof(DevelopmentSection).Namespace + ".DevelopmentSection, " +
                                       Assembly.GetAssembly(typeof(DevelopmentConfiguration)).GetName().Name)
            );
        }

        /// <summary>
        /// Gets the section default element.
        /// </summary>
        /// <returns></returns>
        protected override XElement GetSectionDefaultElement()
        {
            return new XElement(TORBEDOR.Launcher.Logic.Definitions.Configuration.Sections.Development, 
                new XAttribute(nameof(DevelopmentData.UseDevChannelForProducts), _defaultDevelopmentData.UseDevChannelForProducts),
                new XAttribute(nameof(DevelopmentData.UseTestRepoForMainUpdates), _defaultDevelopmentData.UseTestRepoForMainUpdates),
                new XAttribute(nameof(DevelopmentData.TestRepoForMainUpdatesUrl), _defaultDevelopmentData.TestRepoForMainUpdatesUrl),
                new XAttribute(nameof(DevelopmentData.ComponentProductCodesUrl), _defaultDevelopmentData.ComponentProductCodesUrl),
                new XAttribute(nameof(DevelopmentData.VcRedistX64Url), _defaultDevelopmentData.VcRedistX64Url),
                new XAttribute(nameof(DevelopmentData.VcRedistX86Url), _defaultDevelopmentData.VcRedistX86Url));
        }
    }
}
