namespace TORBEDOR.Launcher.Contract.Enums
{
    /// <summary>
    /// Die InstallationStatusEnum-Enumeration
    /// </summary>
    public enum InstallationStatusEnum
    {
        /// <summary>
        /// First member is 0, so it is also the default for an unset enum field.
        /// </summary>
        Unknown,
        LatestVersionInstalled,
        InstalledButUpdateRequired,
        NotInstalled,
        InstalledButUpdateRecommended,

        /// <summary>
        /// An installation or update of the product is running.
        /// </summary>
        InProgress,

        /// <summary>
        /// The installed version is newer than every known release.
        /// </summary>
        Newer,

        /// <summary>
        /// The product is licensed.
        /// </summary>
        Licensed
    }
}
