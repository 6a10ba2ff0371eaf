/*
 * Resource paths added after the version segment; ProductData gets the product id through
 * string.Format at placeholder {0}.
 */
namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    internal static class Resources
    {
        public const string Login = "/accounts/login";
        public const string Licenses = "/me/licenses";
        public const string Releases = "/me/releases";
        public const string Products = "/products";
        public const string ProductData = "/products/{0}/product.dat";
    }
}
