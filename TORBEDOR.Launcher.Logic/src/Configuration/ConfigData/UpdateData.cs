namespace TORBEDOR.Launcher.Logic.Configuration.ConfigData
{
    /// <summary>
    /// The UpdateData element of LatestVersion.xml in the launcher update repository.
    /// </summary>
    public class UpdateData
    {
        /// <summary>
        /// Gets or sets the latest launcher version, e.g. "1.2.3.4".
        /// </summary>
        public string LatestVersion { get; set; }

        /// <summary>
        /// Gets or sets the file name of the latest update, relative to the repository.
        /// </summary>
        public string LatestUpdateFileName { get; set; }

        /// <summary>
        /// Gets or sets the VC++ redistributable version the latest launcher needs.
        /// </summary>
        public string RequiredVcRedistributablePackageVersion { get; set; }
    }
}
