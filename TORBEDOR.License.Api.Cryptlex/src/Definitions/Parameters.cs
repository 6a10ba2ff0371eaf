/*
 * Query parameter names that ReadFullList sends for the page number and page size.
 */
namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    internal static class Parameters
    {
        public const string Page = "page";
        public const string Limit = "limit";
    }
}
