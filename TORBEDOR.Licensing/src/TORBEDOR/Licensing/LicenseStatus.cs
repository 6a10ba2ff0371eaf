/*
 * Three-state license result; Pending is 0, so a default value reads as Pending.
 */
namespace TORBEDOR.Licensing
{
    public enum LicenseStatus
    {
        Invalid = -1,
        Pending = 0,
        Valid = 1,
    }
}
