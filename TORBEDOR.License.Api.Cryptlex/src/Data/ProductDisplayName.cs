/*
 * Holds the product display name nested in each deserialized licence.
 */
namespace TORBEDOR.License.Api.Cryptlex.Data
{
    public class ProductDisplayName
    {
        public string DisplayName { get; set; }
    }
}
