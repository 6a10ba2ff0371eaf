namespace TORBEDOR.Launcher.Logic.Configuration.ConfigData
{
    /// <summary>
    /// The default values of the Development section.
    /// </summary>
    public class DevelopmentData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the development channel is used for products.
        /// </summary>
        public bool UseDevChannelForProducts { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the test repository is used for launcher updates.
        /// </summary>
        public bool UseTestRepoForMainUpdates { get; set; }

        /// <summary>
        /// Gets or sets the URL of the test repository for launcher updates.
        /// </summary>
        public string TestRepoForMainUpdatesUrl { get; set; }

        /// <summary>
        /// Gets or sets the URL of the component product codes file; empty for the fixed URL.
        /// </summary>
        public string ComponentProductCodesUrl { get; set; }

        /// <summary>
        /// Gets or sets the URL of the x64 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        public string VcRedistX64Url { get; set; }

        /// <summary>
        /// Gets or sets the URL of the x86 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        public string VcRedistX86Url { get; set; }
    }
}
