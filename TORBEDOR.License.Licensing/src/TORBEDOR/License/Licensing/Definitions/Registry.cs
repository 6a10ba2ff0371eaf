/*
 * Holds string constants for a registry value name and a current-user key path, grouped in
 * internal nested classes that only this assembly can see.
 */
namespace TORBEDOR.License.Licensing.Definitions;

public class Registry
{
    internal class ValueNames
    {
        public const string LicenseKey = "LicenseKey";
    }

    internal class KeyPaths
    {
        public const string CurrentUserSoftwareCompany =
            "HKEY_CURRENT_USER\\Software\\Contoso Works\\";
    }
}
