/*
 * The response header that ReadFullList reads as the total item count.
 */
namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    internal static class HttpHeaders
    {
        public const string PaginationCount = "Pagination-Count";
    }
}
