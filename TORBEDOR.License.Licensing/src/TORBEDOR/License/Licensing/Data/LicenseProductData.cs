/*
 * Carries a product identifier and a product data string through IProductData. Both values are set
 * either by the two-argument constructor or through the public setters.
 */
using TORBEDOR.Licensing;

namespace TORBEDOR.License.Licensing.Data;

public class LicenseProductData : IProductData
{
    public LicenseProductData() { }

    public LicenseProductData
        (
            string productData,
            string productId
        )
    {
        ProductId = productId;
        ProductData = productData;
    }

    /// <summary>
    /// null! only silences nullable warnings, so after the parameterless constructor both
    /// properties stay null until assigned.
    /// </summary>
    public string ProductData { get; set; } = null!;

    public string ProductId { get; set; } = null!;
}
