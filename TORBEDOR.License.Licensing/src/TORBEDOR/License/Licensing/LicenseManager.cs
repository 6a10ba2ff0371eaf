/*
 * Reads and writes the license key in the Windows registry under a fixed current-user key and
 * value name, supplying those two operations to LicenseManagerBase, which receives the product
 * data and logger.
 */
using TORBEDOR.License.Licensing.Data;
using TORBEDOR.Licensing;

using Microsoft.Win32;

namespace TORBEDOR.License.Licensing;

public sealed class LicenseManager
    : LicenseManagerBase
{
    public LicenseManager
        (
            LicenseProductData productData,
            ILog logger
        )
        : base(productData, logger)
    { }

    protected override string RetrieveLicenseKey()
    {
        const string keyPath = "HKEY_CURRENT_USER\\Software\\Contoso Works\\";
        const string valueName = "LicenseKey";
        // GetValue returns null when the key is missing and the GetLicenseKey() fallback when only
        // the value is missing, and that fallback is evaluated on every call.
        object? result = Registry.GetValue(keyPath, valueName, GetLicenseKey());

        // A null result becomes an empty string, and any other value is converted with ToString.
        return result == null
            ? string.Empty
            : result.ToString();

    }

    protected override void StoreLicenseKey
        (
            string licenseKey
        )
    {
        const string keyPath = "HKEY_CURRENT_USER\\Software\\Contoso Works\\";
        const string valueName = "LicenseKey";

        // SetValue creates the key if it is absent and stores the license key as a string value.
        Registry.SetValue(keyPath, valueName, licenseKey);
    }
}
