/*
 * The page size that ReadFullList sends as the limit on each request.
 */
namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    internal static class Settings
    {
        public const int DefaultPageSize = 100;
    }
}
