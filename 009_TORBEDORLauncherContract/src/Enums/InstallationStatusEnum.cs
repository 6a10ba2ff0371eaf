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
        InstalledButUpdateRecommended
    }
}
