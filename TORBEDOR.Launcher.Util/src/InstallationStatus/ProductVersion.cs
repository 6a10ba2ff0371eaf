namespace TORBEDOR.Launcher.Util.InstallationStatus
{
    /// <summary>
    /// An installed product as Windows Installer records it.
    /// </summary>
    public class ProductVersion
    {
        /// <summary>
        /// Installed product name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Installed version, e.g. "1.2.3".
        /// </summary>
        public string VersionString { get; set; }

        /// <summary>
        /// Folder the product is installed in.
        /// </summary>
        public string InstallLocation { get; set; }

        /// <summary>
        /// Path of the cached installation package (used to uninstall).
        /// </summary>
        public string LocalPackage { get; set; }
    }
}
