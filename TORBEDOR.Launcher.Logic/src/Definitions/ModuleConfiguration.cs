namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes all module configuration related definitions
    /// </summary>
    public class ModuleConfiguration
    {
        /// <summary>
        /// The key for encryption
        /// </summary>
        public const string AmKey = "<encryption-key>";
        /// <summary>
        /// Indicates if the inputted string should be encrypted
        /// </summary>
        public const string EncryptionPrefix = "ENC:";
        /// <summary>
        /// Key for license key parameter
        /// </summary>
        public const string LicenseKey = "licenseKey";
    }
}
