/*
 * Fallback server root, path segment and company id, used when the app settings lack them.
 */
namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    internal static class ApiUrls
    {
        public const string ApiUrl = "https://api.cryptlex.com";
        public const string Version = "v3";
        public const string CompanyId = "zalvezo";
    }
}
