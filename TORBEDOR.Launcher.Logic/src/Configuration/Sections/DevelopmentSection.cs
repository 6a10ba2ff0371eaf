using System.Configuration;

namespace TORBEDOR.Launcher.Logic.Configuration.Sections
{
    /// <summary>
    /// The Development section of the launcher configuration file.
    /// </summary>
    public class DevelopmentSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets a value indicating whether the development channel is used for products.
        /// </summary>
        [ConfigurationProperty(nameof(UseDevChannelForProducts), DefaultValue = false)]
        public bool UseDevChannelForProducts
        {
            get => (bool)this[nameof(UseDevChannelForProducts)];
            set => this[nameof(UseDevChannelForProducts)] = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the test repository is used for launcher updates.
        /// </summary>
        [ConfigurationProperty(nameof(UseTestRepoForMainUpdates), DefaultValue = false)]
        public bool UseTestRepoForMainUpdates
        {
            get => (bool)this[nameof(UseTestRepoForMainUpdates)];
            set => this[nameof(UseTestRepoForMainUpdates)] = value;
        }

        /// <summary>
        /// Gets or sets the URL of the test repository for launcher updates.
        /// </summary>
        [ConfigurationProperty(nameof(TestRepoForMainUpdatesUrl), DefaultValue = "")]
        public string TestRepoForMainUpdatesUrl
        {
            get => (string)this[nameof(TestRepoForMainUpdatesUrl)];
            set => this[nameof(TestRepoForMainUpdatesUrl)] = value;
        }

        /// <summary>
        /// Gets or sets the URL of the component product codes file; empty for the fixed URL.
        /// </summary>
        [ConfigurationProperty(nameof(ComponentProductCodesUrl), DefaultValue = "")]
        public string ComponentProductCodesUrl
        {
            get => (string)this[nameof(ComponentProductCodesUrl)];
            set => this[nameof(ComponentProductCodesUrl)] = value;
        }

        /// <summary>
        /// Gets or sets the URL of the x64 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        [ConfigurationProperty(nameof(VcRedistX64Url), DefaultValue = "")]
        public string VcRedistX64Url
        {
            get => (string)this[nameof(VcRedistX64Url)];
            set => this[nameof(VcRedistX64Url)] = value;
        }

        /// <summary>
        /// Gets or sets the URL of the x86 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        [ConfigurationProperty(nameof(VcRedistX86Url), DefaultValue = "")]
        public string VcRedistX86Url
        {
            get => (string)this[nameof(VcRedistX86Url)];
            set => this[nameof(VcRedistX86Url)] = value;
        }
    }
}
