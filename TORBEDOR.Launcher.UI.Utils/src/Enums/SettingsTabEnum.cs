namespace TORBEDOR.Launcher.UI.Utils.Enums
{
    /// <summary>
    /// Enum for determining which setting tab should be selected
    /// </summary>
    public enum SettingsTabEnum
    {
        /// <summary>
        /// General settings
        /// </summary>
        GeneralSettings,
        /// <summary>
        /// Environments settings
        /// </summary>
        Environments,
        /// <summary>
        /// Proxy settings
        /// </summary>
        Proxy
    }
}
