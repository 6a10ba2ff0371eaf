namespace TORBEDOR.Launcher.Contract.Enums
{
    /// <summary>
    ///   <para>Die konfigurationsmodi.</para>
    ///   <para>The load modes.</para>
    /// </summary>
    public enum ConfigurationModeEnum
    {
        /// <summary>
        /// The order fixes the underlying values 0, 1, 2; reordering changes any stored or compared
        /// numbers.
        /// </summary>
        Standard,
        Installer,
        Archive,
    } // enum ConfigurationModeEnum
} // namespace TORBEDOR.Launcher.Contract.Enums
