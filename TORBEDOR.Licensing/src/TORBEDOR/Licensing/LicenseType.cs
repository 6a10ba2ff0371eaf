/*
 * Kind of license; Unknown is 0, so it is the default value.
 */
namespace TORBEDOR.Licensing
{
    public enum LicenseType
    {
        Unknown = 0,
        Trial = 1,
        Full = 2
    }
}
