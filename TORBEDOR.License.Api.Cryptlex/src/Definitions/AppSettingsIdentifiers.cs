namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    /// <summary>
    /// Keys that are looked up in the app settings.
    /// </summary>
    internal static class AppSettingsIdentifiers
    {
        public const string LicenseServer = "LicenseServer";
        public const string LicenseBaseUrl = "LicenseBaseUrl";
        public const string LicenseCompanyId = "LicenseCompanyId";
        public const string LicenseToken = "LicenseToken";
        public const string RequestTimeout = "RequestTimeout";
    }
}
